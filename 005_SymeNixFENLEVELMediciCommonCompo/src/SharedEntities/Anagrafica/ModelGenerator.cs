/*
 * Builds a class at run time that derives from AnagraficaDinamica and adds a property for each
 * configured field the base class lacks. All generated types share one in-memory module. A lock
 * guards the module, and a running counter makes each type name unique, so repeated calls with the
 * same class name never collide. Each emitted setter stores the value and then calls
 * OnPropertyChanged, so the dynamic properties raise PropertyChanged like bound ones. The finished
 * type is available in ClassType once the constructor returns.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Costruisce a run time un tipo derivato da AnagraficaDinamica con una proprietà per ogni campo anagrafico
    /// impostato che la base non ha già.
    /// </summary>
    public class ModelGenerator
    {
        /// <summary>
        /// The assembly is run-only, so its types stay loaded for the life of the process. Every
        /// constructor call adds one more type.
        /// </summary>
        private static readonly ModuleBuilder Module = AssemblyBuilder
            .DefineDynamicAssembly(new AssemblyName("AnagraficaDinamicaModels"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("AnagraficaDinamicaModels");

        /// <summary>
        /// This counter is shared by all instances. It is only read and incremented inside the lock
        /// on Module.
        /// </summary>
        private static int count;

        public ModelGenerator(string className, List<ImpostazioniAnagrafica> fields)
        {
            lock (Module)
            {
                // For example, two calls with "Paziente" produce the types Paziente_1 and then
                // Paziente_2.
                TypeBuilder type = Module.DefineType(className + "_" + (++count), TypeAttributes.Public | TypeAttributes.Class, typeof(AnagraficaDinamica));
                foreach (ImpostazioniAnagrafica field in fields)
                {
                    // Fields the base class already declares, such as Cognome or DDN, are skipped.
                    // GetProperty is case-sensitive, so a field named "cognome" would still be
                    // emitted.
                    if (typeof(AnagraficaDinamica).GetProperty(field.Nome) == null)
                    {
                        DefineProperty(type, field.Nome, ClrType(field.Tipo));
                    }
                }
                ClassType = type.CreateType();
            }
        }

        public Type ClassType { get; }

        /// <summary>
        /// Tipo .NET di un campo dal suo tipo di database (nullable, perché il campo può mancare).
        /// </summary>
        private static Type ClrType(string tipo)
        {
            // The type name is trimmed and lower-cased first. For example, " DateTime " becomes
            // "datetime" and maps to DateTime?, while null maps to string.
            switch ((tipo ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "int": case "integer": case "smallint": case "number": case "numero": return typeof(int?);
                case "float": case "double": case "decimal": case "real": return typeof(double?);
                case "bit": case "bool": case "boolean": return typeof(bool?);
                case "date": case "datetime": case "smalldatetime": case "data": return typeof(DateTime?);
                default: return typeof(string);
            }
        }

        private static void DefineProperty(TypeBuilder type, string name, Type propertyType)
        {
            FieldBuilder field = type.DefineField("m_" + name, propertyType, FieldAttributes.Private);
            PropertyBuilder property = type.DefineProperty(name, PropertyAttributes.None, propertyType, null);
            const MethodAttributes accessor = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

            MethodBuilder getter = type.DefineMethod("get_" + name, accessor, propertyType, Type.EmptyTypes);
            ILGenerator il = getter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Ret);

            MethodBuilder setter = type.DefineMethod("set_" + name, accessor, null, new[] { propertyType });
            il = setter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, field);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldstr, name);
            il.Emit(OpCodes.Call, typeof(AnagraficaDinamica).GetMethod(nameof(AnagraficaDinamica.OnPropertyChanged)));
            il.Emit(OpCodes.Ret);

            property.SetGetMethod(getter);
            property.SetSetMethod(setter);
        }
    }
}
