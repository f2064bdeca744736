/*
 * Manages the temporary record of an incoming transfer, kept under a name derived from the file
 * hash and a state code. storeNewTempFile starts a record with the header, first closing any
 * existing one as a failure. saveReceivedPayloads appends received payloads to the incomplete
 * record, and saveTempFileComplete renames it to the success or failure name. Each operation locks
 * the FileIO with this instance as owner and unlocks it in a finally block, where a failed unlock
 * turns the result into false.
 */
using System;
using System.Collections.Generic;
using TorneLor.io;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.message.txt;

namespace GalviNia.io.file.output
{
	public class TempFile
	{
		/// <summary>
		/// These state codes are passed to FileSystem.getIFileTransferIFileTemp to pick the file
		/// name for incomplete, successful or failed transfers.
		/// </summary>
		public const int FILE_INCOMPLETE = 0;
		public const int FILE_SUCCESS = 1;
		public const int FILE_FAILURE = 2;

		private readonly Logger logger;

		public TempFile(Logger logger)
		{
			this.logger = logger;
		}

		public virtual bool storeNewTempFile(TxtHeader header, string hash, FileIO source)
		{
			bool @return = false;
			try
			{
				if (!source.@lock(this))
				{
					logger.error("UNABLE TO LOCK TEMP \"{0}\" FILE, ", source);
					return false;
				}
				// An existing file means a previous download was not completed. A closing line is
				// appended and the file is moved to its failure name before the header is written
				// through source.
				if (source.exists())
				{
					source.putln("CLOSING PAST DOWNLOAD WITH INSUCCESS RESULT ON {0}", DateUtility.formatDateTime(DateTime.Now));
					AFile dest = FileSystem.getIFileTransferIFileTemp(hash, FILE_FAILURE);
					if (!source.move(dest.Path))
					{
						logger.error("UNABLE TO RENAME FROM \"{0}\" TO \"{1}\" DUE UNKNOW PROBLEMS!", source, dest);
					}
				}
				source.putln(header);
				@return = true;
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.error("ERRORS DURING STORING FILE TEMP FILE!");
				@return = false;
			}
			finally
			{
				if (!source.unlock(this))
				{
					logger.error("UNABLE TO UNLOCK TEMP \"{0}\" FILE!", source);
					@return = false;
				}
			}
			return @return;
		}

		public virtual bool saveReceivedPayloads(string hash, IDictionary<int?, TxtFilePayload> input)
		{
			// An empty map counts as success without touching the file.
			if (input.Count == 0)
			{
				return true;
			}
			bool @return = false;
			AFile file = FileSystem.getIFileTransferIFileTemp(hash, FILE_INCOMPLETE);
			if (file == null)
			{
				logger.error("UNABLE TO STORE RECEIVED MESSAGES DUE FILE \"{0}\" DOES NOT EXIST!", file);
				return false;
			}
			FileIO fileIO = FileSystem.Instance.get(file);
			try
			{
				if (!fileIO.@lock(this))
				{
					logger.error("UNABLE TO LOCK FILE TEMP \"{0}\" FOR STORING RECEIVED MESSAGES!", fileIO);
					return false;
				}
				logger.debug("TRYING STORING {0} DIFFERENT RECEIVED MESSAGES..", input.Count);
				IList<TxtHeader> values = new List<TxtHeader>();
				IEnumerator<TxtFilePayload> iterator = input.Values.GetEnumerator();
				while (iterator.MoveNext())
				{
					TxtFilePayload payload = iterator.Current;
					// Each payload becomes the message of a new TxtHeader, so each one is written
					// as its own header.
					TxtHeader message = new TxtHeader();
					message.Message = payload;
					values.Add(message);
				}
				if (values == null || values.Count == 0)
				{
					@return = true;
				}
				else
				{
					// Success depends on putln storing all headers, and a false result is not
					// logged here.
					if (fileIO.putln<TxtHeader, TxtMessage>(values))
					{
						logger.info("SUCCESSFULLY STORED {0} RECEIVED MESSAGES ON TEMPORARY FILE.", values.Count);
						@return = true;
					}
					else
					{
						@return = false;
					}
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.error("ERRORS DURING STORING TEMPORARY FILE!");
				@return = false;
			}
			finally
			{
				if (!fileIO.unlock(this))
				{
					logger.error("UNABLE TO UNLOCK TEMPORARY \"{0}\" FILE FOR STORING SENT MESSAGES!", fileIO);
					@return = false;
				}
			}
			fileIO.dispose();
			return @return;
		}

		public virtual bool saveTempFileComplete(string hash, bool success)
		{
			bool @return = false;
			AFile ifile = FileSystem.getIFileTransferIFileTemp(hash, FILE_INCOMPLETE);
			FileIO file = FileSystem.Instance.get(ifile);
			try
			{
				if (!file.@lock(this))
				{
					logger.error("UNABLE TO LOCK TEMP FILE \"{0}\"!", file);
					return false;
				}
				// A missing incomplete file is reported as failure, and nothing is created.
				if (!file.exists())
				{
					logger.error("TEMP FILE \"{0}\" DOES NOT EXIST!", file);
					@return = false;
				}
				else
				{
					AFile dest = FileSystem.getIFileTransferIFileTemp(hash, success ? FILE_SUCCESS : FILE_FAILURE);
					// A failed rename is only logged and leaves the result false.
					if (!file.move(dest.Path))
					{
						logger.error("UNABLE TO RENAME FROM \"{0}\" TO \"{1}\" DUE UNKNOW PROBLEMS!", file, dest);
					}
					else
					{
						logger.info("FILE TEMP \"{0}\" CORRECTLY STORED.", dest);
						@return = true;
					}
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.error("ERRORS DURING STORING FILE TEMP AS SUCCESS!");
				@return = false;
			}
			finally
			{
				if (!file.unlock(this))
				{
					logger.error("UNABLE TO UNLOCK TEMP FILE \"{0}\" AS SUCCESS", file);
					@return = false;
				}
			}
			file.dispose();
			return @return;
		}
	}
}
