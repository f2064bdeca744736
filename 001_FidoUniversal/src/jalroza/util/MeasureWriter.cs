/*
 * Writes each channel of a measure to its own file as the samples, then a marker row, then text
 * summary rows for the measure and the channel. execute calls makeRootDir for the point. When the
 * measure reports files, it calls writeMeasure for channel one and channel two as each is flagged
 * and sets ErrorDuringWriting if either fails. writeMeasure first moves any existing file to a
 * temp name stamped with the current time, or deletes it if the move fails. It then writes through
 * a FileWriter and removes the temp copy only after success. MeasureReader reads these files back
 * and stops at the marker row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorneLor.io;
using TorneLor.util;
using TorneLor.utility;

using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.domain.mask;

namespace FidoUniversal.jalroza.util
{
    public class MeasureWriter
    {
        protected internal DualChMeasureItem measure;
        protected internal IJalroZaFileSystem fileSystem;
        protected internal bool errorDuringWriting;

		/// <summary>
		/// Holds the path of the last channel file handled, so it ends at channel two's path when
		/// both are written.
		/// </summary>
		private string filepath;



        public MeasureWriter(DualChMeasureItem measure, IJalroZaFileSystem fileSystem)
        {
			this.measure = measure;
			this.fileSystem = fileSystem;
        }

        
        public virtual void execute()
        {
			errorDuringWriting = false;
			try
			{
				int? pointID = measure.PointID;
				int? measureID = measure.MeasureID;
				fileSystem.makeRootDir(pointID);
								
				if (measure.hasFiles())
				{
                    long elapsedTime = Environment.TickCount;
					// Each channel is written only when its own flag is set; a failure on channel
					// one does not skip channel two.
					if (measure.hasFilesOnChannelOne() && !writeMeasure(pointID, measureID, 1, measure.ListCh1MeasureValue, measure, measure.Channel1))
					{
						errorDuringWriting = true;
					}
					if (measure.hasFilesOnChannelTwo() && !writeMeasure(pointID, measureID, 2, measure.ListCh2MeasureValue, measure, measure.Channel2))
					{
						errorDuringWriting = true;
					}
                    elapsedTime = Environment.TickCount - elapsedTime;
				}
			}
			catch (Exception ex)
			{
                // Exceptions thrown inside come back as an ArgumentException carrying the original
                // message and exception.
                throw new ArgumentException(string.Format("EXCEPTION {0}", ex.Message), ex);
			}
        }


        protected internal virtual bool writeMeasure(int? pointID, int? measureID, int channelID, IList list, MeasureItem measure, OneChMeasureItem channel)
        {
			filepath = fileSystem.getFilePath(pointID, measureID, channelID);
			
			// CONTROLLO SE IL FILE ESISTE GIA'
			AFile tempFile = null;
			AFile file = new AFile(filepath);
			// result starts true when no file is in the way; otherwise it takes the outcome of the
			// rename, or of the forced delete when the rename fails.
			bool result = !file.exists();
			if (!result)
			{
				// The temp name adds the current Unix time in milliseconds, so repeated writes get
				// distinct names.
				tempFile = new AFile(filepath + "." + DateTimeHelperClass.CurrentUnixTimeMillis() + ".temp");
				result = file.renameTo(tempFile);
				if (!result)
				{
					result = fileSystem.forcefullyDeleteMeasureFile(pointID, measureID, channelID);
				}
			}

			// SCRITTURA VALORI
			if (result)
			{
				// A non-empty list is written; an empty one writes nothing, leaves result true and
				// so lets the temp copy be deleted below.
				if (list == null || list.Count > 0)
				{
					IList listRows = new List<Object>();
				
					CollectionUtility.addRange(listRows, list);
					// Marker row that MeasureReader treats as the end of the samples, since it
					// contains FINE.
					listRows.Add("FINE MISURAZIONI - INIZIO TESTATA");
					
					appendMeasure(listRows, measure);
					appendChannel(listRows, channel);
				
					bool isZip = filepath.ToLower().EndsWith(".zip", StringComparison.Ordinal);
					FileWriter fileWriter = new FileWriter(filepath, listRows, false, isZip);
					fileWriter.execute();
					result = !fileWriter.ErrorOnLastResult;
				}
			}
			
			// The temp copy is removed only after a successful write; on failure it stays on disk.
			if (result)
			{
				if (tempFile != null)
				{
					tempFile.delete();
				}
			}
			
			file = null;
			return result;
		}

		public virtual bool ErrorDuringWriting
		{
			get
			{
				return errorDuringWriting;
			}
			
		}
		
		private void  appendChannel(IList listRows, OneChMeasureItem channel)
		{
			listRows.Add("[RIEPILOGO CANALE MISURA]");
			listRows.Add("UNITA' MISURA: " + channel.MeasureUnit);
			listRows.Add("MINIMO: " + channel.Min);
			listRows.Add("DATA ORA MINIMO: " + DateFormatter.toLocaleDateTime(channel.MinDateTime));
			listRows.Add("MEDIO: " + channel.Avg);
			listRows.Add("MASSIMO: " + channel.Max);
			listRows.Add("DATA ORA MASSIMO: " + DateFormatter.toLocaleDateTime(channel.MaxDateTime));
			listRows.Add("SQM: " + channel.Sqm);
			listRows.Add("SOGLIA MINIMA: " + channel.MinLevel);
			listRows.Add("TEMPO FS MINIMO: " + channel.MinLevelOutTime);
			listRows.Add("VOLTE FS MINIMO: " + channel.CntMinLevelOutTime);
			listRows.Add("SOGLIA MASSIMA: " + channel.MaxLevel);
			listRows.Add("TEMPO FS MASSIMA: " + channel.MaxLevelOutTime);
			listRows.Add("VOLTE FS MASSIMA: " + channel.CntMaxLevelOutTime);

			String variability = "NULLA";

            double? resolveVar = channel.VariabilityID;
			// VariabilityID is truncated to int, so 2.0 gives MEDIA; values other than 1 to 3 keep
			// NULLA.
			switch ((int) resolveVar)
			{
				
				case 1: 
					variability = "BASSA";
					break;
				
				case 2: 
					variability = "MEDIA";
					break;
				
				case 3: 
					variability = "ALTA";
					break;
			}
			
			listRows.Add("VARIABILITA': " + variability);
		}
		
		private void  appendMeasure(IList listRows, MeasureItem measure)
		{
			listRows.Add("[RIEPILOGO MISURA]");
			listRows.Add("ID MISURA: " + measure.MeasureID);
			listRows.Add("CODICE STRUMENTO: " + measure.ToolCode);
			listRows.Add("DATA ORA INIZIO: " + DateFormatter.toLocaleDateTime(measure.FromDateTime));
			listRows.Add("DATA ORA FINE: " + DateFormatter.toLocaleDateTime(measure.ToDateTime));
			listRows.Add("NUMERO CAMPIONI: " + measure.MeasureNumber);
			listRows.Add("CONFORME: " + measure.MeasureValidID);
			listRows.Add("MODALITA': " + measure.MeasureControlID);
			listRows.Add("TIPOLOGIA: " + measure.MeasureTypeID);
			
			// POSTO
			List<String> point = new List<String>();
			// A PointName holding // is split and read from the right, and the parts overwrite the
			// name fields on the measure itself. For A//B//C, PointName becomes C, SystemName B
			// and PlantName A. Segments beyond the fifth from the right are ignored.
			if (measure.PointName.Contains("//"))
			{
				point = measure.PointName.Split(new string[] { "//" }, StringSplitOptions.None).ToList();
                if (point.Any())
                {
				    point.Reverse();
				    int count = 0;
				    foreach (string content in point)
				    {
					    switch (count)
					    {
						    case 0: measure.PointName = content; break;
						    case 1: measure.SystemName = content; break;
						    case 2: measure.PlantName = content; break;
						    case 3: measure.ManagerName = content; break;
						    case 4: measure.ZoneName = content; break;
					    }
					    count++;
				    }
                }
			}
			
            // The POSTO row joins the five names from zone down to point, each after a slash, as
            // /zone/manager/plant/system/point.
            StringBuilder sbPoint = new StringBuilder();
            sbPoint.Append("/").Append(measure.ZoneName.replaceSlashWPC());
            sbPoint.Append("/").Append(measure.ManagerName.replaceSlashWPC());
            sbPoint.Append("/").Append(measure.PlantName.replaceSlashWPC());
            sbPoint.Append("/").Append(measure.SystemName.replaceSlashWPC());
            sbPoint.Append("/").Append(measure.PointName.replaceSlashWPC());
            string fullPoint = sbPoint.ToString();
			
			listRows.Add("POSTO: " + fullPoint);
			// A null operator, a null or empty order code and a null cause mask are written as
			// empty text or 0.
			listRows.Add("OPERATORE: " + (measure.Operator == null?"":"" + measure.Operator));
			listRows.Add("NOTE: " + measure.MeasureNote);
			listRows.Add("ORDINE: " + ((measure.OrderCode == null || measure.OrderCode.Length == 0)?"":"" + measure.OrderCode));
			listRows.Add("TIMEBASE: " + measure.TimeBase);
			listRows.Add("CAUSE-MASK: " + (measure.MeasureCauseMask!=null?measure.MeasureCauseMask:0));
			listRows.Add("OFFSET DELAY: " + DateUtility.getMilliSecond(measure.FromDateTime));
		}
		
		public virtual String Filepath
		{
			
			get
			{
				return filepath;
			}
			
			set
			{
				this.filepath = value;
			}
			
		}
    }
}
