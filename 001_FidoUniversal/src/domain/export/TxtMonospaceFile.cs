/*
 * Writes rows of values to a fixed-width text file. Each cell is wrapped in double quotes,
 * right-aligned with leading spaces to its column's width, and followed by a semicolon.
 * initializeFile picks the column widths, writes the header row and flushes it. Callers then fill
 * a row with put, commit it with next, and call flush or close to write every committed row to
 * fileSource. Committed rows stay in the rows list until a write succeeds; the row being built is
 * kept in current.
 */
using System;
using System.Collections.Generic;

using TorneLor.io;
using TorneLor.utility;

using GalviNia.io;

namespace FidoUniversal.domain.export
{
	public class TxtMonospaceFile
	{
		internal AFile fileSource;
		internal IList<int> columnsChars;
		internal IMap<int?, object> current;

		/// <summary>
		/// The report layout has a 20-wide column, a 10-wide column and eight groups of three
		/// 10-wide columns: 26 in all, or 32 with fiveSamplers. The normal layout has one 20-wide
		/// column and eight 15-wide ones: 9 in all, or 11 with fiveSamplers.
		/// </summary>
		public static TxtMonospaceFile initializeFile(AFile fileSource, bool fiveSamplers, bool report, object[] header)
		{

			List<int> columnsChars = new List<int>();


			if (report)
			{
				CollectionUtility.addRange(columnsChars,
						new int[]{20, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				CollectionUtility.addRange(columnsChars,
						new int[]{10, 10, 10});
				if (fiveSamplers)
				{
					CollectionUtility.addRange(columnsChars,
							new int[]{10, 10, 10});
					CollectionUtility.addRange(columnsChars,
							new int[]{10, 10, 10});
				}
			}

			//The normal header
			else
			{
				CollectionUtility.addRange(columnsChars,
						new int[]{20});
				CollectionUtility.addRange(columnsChars,
						new int[]{15, 15, 15, 15, 15, 15, 15, 15});
				if (fiveSamplers)
				{
					CollectionUtility.addRange(columnsChars,
							new int[]{15, 15});
				}
			}

			TxtMonospaceFile file = new TxtMonospaceFile(fileSource, columnsChars);

			// Header groups start at column 3 and step by three (3, 6 … 24, then 27 and 30), so
			// each three-name group lines up with a three-width group added above.
			if (report)
			{
				file.put(1, "DATE", "BATTERY");
				file.put(3, "CH1-DC-MIN", "CH1-DC-AVG", "CH1-DC-MAX");
				file.put(6, "CH1-AC-MIN", "CH1-AC-AVG", "CH1-AC-MAX");
				file.put(9, "CH2-DC-MIN", "CH2-DC-AVG", "CH2-DC-MAX");
				file.put(12, "CH2-AC-MIN", "CH2-AC-AVG", "CH2-AC-MAX");
				file.put(15, "CH3-DC-MIN", "CH3-DC-AVG", "CH3-DC-MAX");
				file.put(18, "CH3-AC-MIN", "CH3-AC-AVG", "CH3-AC-MAX");
				file.put(21, "CH4-DC-MIN", "CH4-DC-AVG", "CH4-DC-MAX");
				file.put(24, "CH4-AC-MIN", "CH4-AC-AVG", "CH4-AC-MAX");
				if (fiveSamplers)
				{
					file.put(27, "CH5-DC-MIN", "CH5-DC-AVG", "CH5-DC-MAX");
					file.put(30, "CH5-AC-MIN", "CH5-AC-AVG", "CH5-AC-MAX");
				}
			}
			else
			{
				file.put(1, "DATETIME");
				// The header array becomes the params array, so its items fill columns 2 onward;
				// if header is null or empty, put rejects it and only DATETIME is written.
				file.put(2, header);
			}


			file.next();
			file.flush ();

			return file;
		}

		internal readonly IList<IMap<int?, object>> rows = new List<IMap<int?, object>>();

		internal TxtMonospaceFile(AFile fileSource, IList<int> columnsChars)
		{
			this.fileSource = fileSource;
			this.columnsChars = columnsChars;
		}

		/// <summary>
		/// Columns are 1-based, and args[k] goes to column column + k. A null item leaves that
		/// column's earlier value in place. If column is below 1 or args is null or empty, nothing
		/// changes and the call returns false.
		/// </summary>
		public virtual bool put(int column, params object[] args)
		{
			if (column < 1 || args == null || args.Length == 0)
			{
				return false;
			}

			if (current == null)
			{
				current = new SortedMap<int?, object>();
			}

			for (int cont = 0; cont < args.Length; cont++)
			{
				int? column2 = new int?(cont + column);
				object value = args[cont];

				if (value != null)
				{
					current[column2] = value;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false when nothing was put since the last call, so an empty row is never
		/// committed.
		/// </summary>
		public virtual bool next()
		{
			bool result = false;
			if (current != null)
			{
				rows.Add(current);
				result = true;
			}

			current = null;

			return result;
		}

		public virtual bool flush()
		{
			return close();
		}

		/// <summary>
		/// Only columns 1 to columnsChars.Count are written, and text wider than its column is not
		/// cut. For width 10 and text 12.5, the cell is six spaces then 12.5, inside quotes. If the
		/// write throws, false is returned and rows are kept.
		/// </summary>
		public virtual bool close()
		{
			if (rows.Count == 0)
			{
				return true;
			}

			bool result = false;

			try
			{
				AStringBuilder str = new AStringBuilder();

				foreach (IMap<int?, object> values in rows)
				{
					for (int i = 0; i < columnsChars.Count; i++)
					{
						int columnChars = columnsChars[i];

						object value = values[i + 1];

						string text = value == null ? ""
							: value.ToString();

						int numberSpace = columnChars - text.Length;

						str.Append("\"");

						for (int j = 0; j < numberSpace; j++)
						{
							str.Append(" ");
						}

						str.Append(text);

						str.Append("\";");
					}

					str.AppendLine();
				}

				FileSystem.Instance.get (fileSource).put (str.ToString ());

				rows.Clear();

				result = true;
			} 
			catch (Exception)
			{
				result = false;
			}

			return result;
		}
	}
}
