using System;
using System.Collections.Generic;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;

namespace SymeNix.StratificazioneRischioCV.ServerManager.ADOModels
{
	/// <summary>
	/// Questa classe implementa uno strato di accesso per il database di tipo "Oracle Server" senza l'uso di Entity Framework.
	/// Utilizza la tecnologia ADO.NET versione 4, che implementa il provider data Oracle.ManagedDataAccess.Client.
	/// </summary>
	class OracleODPNETStratificazioneRischioCV
	{
		OracleConnection dbConnection;
		OracleTransaction dbTransaction;

		public OracleODPNETStratificazioneRischioCV(string connectionString)
		{
			dbConnection = new OracleConnection(connectionString);
		}

		/// <summary>
		/// Apre la connessione verso il database remoto in modo tale da poter effetturare un interrogazione.
		/// </summary>
		public void OpenConnection()
		{
			// Opens only from Closed, so repeated calls on an open connection do nothing.
			if (dbConnection.State == ConnectionState.Closed)
			{
				dbConnection.Open();
			}
		}

		/// <summary>
		/// Chiude la connessione verso il database remoto.
		/// </summary>
		public void CloseConnection()
		{
			if (dbConnection.State == ConnectionState.Open)
			{
				dbConnection.Close();
			}
		}

		/// <summary>
		/// Inizia una transazione verso il database remoto.
		/// </summary>
		public void BeginTransaction()
		{
			dbTransaction = dbConnection.BeginTransaction();
		}

		/// <summary>
		/// Effettua la commit delle query svolte nella transazione corrente verso il database remoto.
		/// </summary>
		public void CommitTransaction()
		{
			// Returns without doing anything when BeginTransaction was never called.
			if (dbTransaction == null)
			{
				return;
			}

			dbTransaction.Commit();
		}

		/// <summary>
		/// Effettua la rollback delle query svolte nella transazione corrente verso il database remoto.
		/// </summary>
		public void RollbackTransaction()
		{
			if (dbTransaction == null)
			{
				return;
			}

			dbTransaction.Rollback();
		}

		/// <summary>
		/// Restituisce la lista delle anagrafiche con triage per l'impegnativa ricetta
		/// </summary>
		/// <param name="filtriRicerca">I filtri di ricerca dei dati</param>
		/// <param name="listaIdAna">La lista degli identificativi delle anagrafiche</param>
		/// <returns>Lista di anagrafiche con triage</returns>
		public List<Anagrafica> GetListaAnagraficaAnonymClinic(FiltriRicerca filtriRicerca, List<int> listaIdAna)
		{
			List<Anagrafica> anagrafiche = new List<Anagrafica>();
			Anagrafica anagrafica = null;
			string pQryComponente = null;

			bool transaction_open = false;
			bool rollback = false;

			try
			{
				// Indice holds each ID's position in listaIdAna, so callers can restore the
				// supplied order from the result. With an empty list, zero rows are bound.
				int[] idana = new int[listaIdAna.Count];
				int[] indice = new int[listaIdAna.Count];
				for (int i = 0; i < listaIdAna.Count; i++)
				{
					idana[i] = listaIdAna[i];
					indice[i] = i;
				}

				// The IDANALIST rows are written inside this transaction so the following SELECT
				// in the same transaction can join them.
				BeginTransaction();
				transaction_open = true;

				using (OracleCommand cmd = new OracleCommand())
				{
					cmd.Connection = dbConnection;
					cmd.CommandType = System.Data.CommandType.Text;

					if (dbTransaction != null)
					{
						cmd.Transaction = dbTransaction;
					}

					// With ArrayBindCount set, this single command inserts one row per element of
					// the two arrays, pairing each IdAna with its position in the supplied list.
					cmd.CommandText = $"INSERT INTO IDANALIST (IdAna, Indice) VALUES (:idana, :indice)";

					//abilito il bind degli array
					cmd.ArrayBindCount = listaIdAna.Count();
					var pidana = new OracleParameter("idana", OracleDbType.Int32);
					pidana.Direction = ParameterDirection.Input;
					pidana.Value = idana;

					cmd.Parameters.Add(pidana);

					var pindice = new OracleParameter("indice", OracleDbType.Int32);
					pindice.Direction = ParameterDirection.Input;
					pindice.Value = indice;

					cmd.Parameters.Add(pindice);
                    cmd.ExecuteNonQuery();
				}

			    using (var cmd = new OracleCommand())
				{
					cmd.CommandType = CommandType.Text;
					cmd.Connection = dbConnection;

					if (dbTransaction != null)
						cmd.Transaction = dbTransaction;

				    // With no IDs the join on IDANALIST is dropped and Indice comes back NULL, so
				    // every scored patient of the clinic is returned.
				    if (listaIdAna != null && listaIdAna.Count > 0)
				    {
				        // The subquery keeps only each patient's latest DataScore. Two evaluations
				        // sharing that maximum date both survive and yield duplicate rows.
				        cmd.CommandText =
				            "SELECT a.IdAna, a.Score, a.DataScore, idlist.Indice " +
				            "FROM SDRCValutazioni a " +
				            "INNER JOIN IDANALIST idlist ON a.IdAna = idlist.IdAna " +
				            "INNER JOIN (" +
				            "SELECT IdAna, MAX(DataScore) MAXDataScore " +
				            "FROM SDRCValutazioni " +
				            "GROUP BY IdAna) b ON a.IdAna = b.IdAna AND a.DataScore = b.MAXDataScore " +
				            "INNER JOIN AnagDati c ON a.IdAna = c.IdAna " +
				            "LEFT JOIN AnagMultiCentro d ON c.IdAna = d.IdAna AND d.IdCentro = :IdCentro AND d.Deleted = 0 ";
				    }
				    else
				    {
				        cmd.CommandText =
				            "SELECT a.IdAna, a.Score, a.DataScore, NULL Indice " +
				            "FROM SDRCValutazioni a " +
				            "INNER JOIN (" +
				            "SELECT IdAna, MAX(DataScore) MAXDataScore " +
				            "FROM SDRCValutazioni " +
				            "GROUP BY IdAna) b ON a.IdAna = b.IdAna AND a.DataScore = b.MAXDataScore " +
				            "INNER JOIN AnagDati c ON a.IdAna = c.IdAna " +
				            "LEFT JOIN AnagMultiCentro d ON c.IdAna = d.IdAna AND d.IdCentro = :IdCentro AND d.Deleted = 0 ";
				    }

				    // A patient qualifies if registered at the clinic, linked to it through a
				    // non-deleted AnagMultiCentro row, or under integrated management.
				    pQryComponente =
						"WHERE (c.IdCentro = :IdCentro OR d.IdCentro IS NOT NULL OR c.GesIntegrata <> 0) AND (c.Deleted = 0) ";

					// ODP.NET binds by position by default, so each ":IdCentro" occurrence in the
					// text needs its own parameter, added in text order: first the join, then the
					// WHERE clause.
					cmd.Parameters.Add(":IdCentro", OracleDbType.Int32).Value = filtriRicerca.IdCentro;
				    cmd.Parameters.Add(":IdCentro", OracleDbType.Int32).Value = filtriRicerca.IdCentro;

                    if (filtriRicerca.IdRischioPaziente != null)
					{
						// -1 means "any scored patient" rather than a real risk level.
						if (filtriRicerca.IdRischioPaziente.Value == -1)
						{
							pQryComponente += "AND (a.Score IS NOT NULL) ";
						}
						else
						{
							// Added after both IdCentro parameters because ":Score" comes last in
							// the command text, and positional binding must follow that order.
							cmd.Parameters.Add(":Score", OracleDbType.Int32).Value = filtriRicerca.IdRischioPaziente;
							pQryComponente += "AND (a.Score = :Score) ";
						}
					}
                    cmd.CommandText += pQryComponente;

				    using (var reader = cmd.ExecuteReader())
				    {
				        while (reader.Read())
				        {
				            anagrafica = new Anagrafica();
				            anagrafica.IdAna = Convert.ToInt32(reader["IdAna"]);
				            anagrafica.IdRischioPaziente = Convert.ToInt32(reader["Score"]);
				            anagrafica.DataScore = (DateTime?) reader["DataScore"];

                            // Indice is NULL when no ID list was given, so it is left unset here.
                            if (reader["Indice"] != DBNull.Value)
                            {
                                anagrafica.Indice = Convert.ToInt32(reader["Indice"]);
                            }

                            anagrafiche.Add(anagrafica);
				        }
				    }
				}

				// After this commit transaction_open is false, so the finally block rolls back
				// only when an exception was thrown before this point.
				CommitTransaction();
				transaction_open = false;
			}
			finally
			{
				if (transaction_open && !rollback)
				{
					RollbackTransaction();
				}
			}

			return anagrafiche;
		}
	}
}
