/*
 * Extension methods that walk the WPF visual and logical trees from an element. They either lazily
 * collect every descendant of type T, or return the first match found going down or going up.
 * Downward searches are depth-first in child-index order, and a child is tested before its own
 * subtree. ValidationBehaviour uses FindVisualChildren to gather the marked elements inside a
 * container.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// Nothing runs until the sequence is iterated. Every child is recursed into whether or not
        /// it matched, so a matching parent is yielded first and the matches nested beneath it
        /// follow.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject Owner) where T : DependencyObject
        {
            if (Owner == null) yield return default(T);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(Owner); i++)
            {
                if (Owner != null)
                {
                    var m_Child = VisualTreeHelper.GetChild(Owner, i);
                    if (m_Child != null && m_Child is T)
                    {
                        // Applying the template builds a control's template-generated visuals, so
                        // the recursive call below can find them as the child's children.
                        if (m_Child is FrameworkElement)
                            (m_Child as FrameworkElement).ApplyTemplate();
                        yield return (T)m_Child;
                    }
                    foreach (var m_childOfChild in FindVisualChildren<T>(m_Child))
                    {
                        if (m_Child is FrameworkElement)
                            (m_Child as FrameworkElement).ApplyTemplate();
                        yield return m_childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same depth-first order over the logical tree, which holds declared content
        /// rather than template parts. Entries that are not DependencyObjects, such as plain
        /// content strings, are skipped and not descended into.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject Owner) where T : DependencyObject
        {
            // A null owner gives a one-item sequence holding default(T), not an empty one.
            if (Owner == null)
            {
                yield return default(T);
                yield break;
            }
            foreach (object m_obj in LogicalTreeHelper.GetChildren(Owner))
            {
                if (m_obj is DependencyObject)
                {
                    DependencyObject m_depObj = (DependencyObject)m_obj;
                    if (m_depObj is T)
                    {
                        yield return (T)m_depObj;
                    }
                    foreach (var m_childOfChild in FindLogicalChildren<T>(m_depObj))
                    {
                        yield return m_childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Starts at the parent, never at current itself, and climbs until an ancestor of type T is
        /// found. Returns null once the root is passed without a match.
        /// </summary>
        public static T FindAnchestor<T>(this DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                current = VisualTreeHelper.GetParent(current);
                if (current is T)
                {
                    return (T)current;
                }
            } while (current != null);
            return null;
        }

        /// <summary>
        /// Returns the first descendant of type T in depth-first order. A match deep under child 0
        /// beats a direct match at child 1. Any exception during the walk is swallowed and reported
        /// as null, the same as not found.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parentElement) where T : DependencyObject
        {
            try
            {
                if (parentElement == null) return null;

                var childrenCount = VisualTreeHelper.GetChildrenCount(parentElement);
                if (childrenCount == 0)
                    return null;

                for (var i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parentElement, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    var subchild = child.FindChild<T>();
                    if (subchild != null)
                        return subchild;
                }
                return null;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Recursive upward search that excludes the starting element and returns default(T) when
        /// GetParent reaches the root.
        /// </summary>
        public static T FindFirstElementInParentVisualTree<T>(this DependencyObject parentElement) where T : DependencyObject
        {
            if (parentElement == null) return default(T);
            var parent = VisualTreeHelper.GetParent(parentElement);
            if (parent != null && parent is T) return parent as T;

            var result = FindFirstElementInParentVisualTree<T>(parent);
            if (result != null) return result;
            return default(T);
        }

        /// <summary>
        /// Uses the same first-match order as FindChild but has no exception handling, so errors
        /// reach the caller.
        /// </summary>
        public static T FindFirstElementInVisualTree<T>(this DependencyObject parentElement) where T : DependencyObject
        {
            if (parentElement == null) return default(T);
            var childrenCount = VisualTreeHelper.GetChildrenCount(parentElement);
            if (childrenCount == 0) return default(T);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parentElement, i);
                if (child != null && child is T) return (T)child;
                var subchild = child.FindFirstElementInVisualTree<T>();
                if (subchild != null) return subchild;
            }
            return default(T);
        }
    }
}
