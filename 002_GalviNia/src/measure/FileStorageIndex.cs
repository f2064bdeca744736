/*
 * Holds an in-memory ordered set of keys of type T and loads it from, or writes it to, a text file
 * through a converter, one row per key. The file location comes from the abstract getFileIndex,
 * called with DeviceID and Name. Each read or write runs as a FileStorage subclass. Its execute
 * method locks the file, runs doSome, logs any failure, and in its finally block unlocks and
 * disposes the file. takeKeys reads the file only when the set is empty. putKeys writes the whole
 * set to a ".bak" file, which then replaces the original. pushKey and popKey mark the set as
 * changed.
 */
using System;
using System.Collections.Generic;
using GalviNia.logger;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GalviNia.io;
using System;
using System.Collections.Generic;
using System.IO;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.bin;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using TorneLor.io;
using TorneLor.utility;

namespace GalviNia.measure
{
	abstract public class FileStorageIndex<T> where T : IComparable<T>
	{
		private abstract class FileStorage
		{
			private readonly FileStorageIndex<T> outerInstance;

			protected internal abstract bool doSome(FileIO file);

			internal FileStorage(FileStorageIndex<T> outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Returns true only when the lock succeeds, doSome returns true, and nothing throws.
			/// Every other path logs an error and returns false.
			/// </summary>
			public virtual bool execute()
			{
				AFile trackPath = outerInstance.getFileIndex(outerInstance.DeviceID, outerInstance.Name);
				FileIO file = FileSystem.Instance.get(trackPath);
				bool ret = false;
				try
				{
	
					// The storage object itself is the lock owner, and the finally block passes
					// the same object to unlock.
					if (!file.@lock(this))
					{
						outerInstance.Logger.error(string.Format("UNABLE TO PUTKEYS ON \"{0}\" DUE LOCKING FAILURE!", trackPath), trackPath); //$NON-NLS-1$
						file.dispose();
						return false;
					}

					ret = doSome(file);
					if (!ret)
					{
						outerInstance.Logger.error(string.Format("ERRORS DURING EXECUTING \"{0}\" CLASS!", this.GetType().Name), this.GetType().Name); //$NON-NLS-1$
				   		return false;
					}

					return true;
				}
				catch (Exception e)
				{
					outerInstance.Logger.exception(e);
					outerInstance.Logger.error(string.Format("UNABLE TO PUTKEYS INTO FILE \"{0}\" DUE PREVIOUS ERRORS!", trackPath), trackPath); //$NON-NLS-1$
					ret = false;
				}
				finally
				{
					if (!file.unlock(this))
					{
						outerInstance.Logger.error(string.Format("UNABLE TO PUTKEYS ON \"%{0}\" DUE UNLOCKING FAILURE!", trackPath), trackPath); //$NON-NLS-1$
					}
					file.dispose();
				}
				return ret;
			}
		}

		/// <summary>
		/// Reads every row through the index's converter. A missing file counts as success and
		/// leaves keys null.
		/// </summary>
		private class TakeKeyStorage : FileStorage
		{
			internal IList<T> keys;
			private readonly FileStorageIndex<T> outerInstance;

			internal TakeKeyStorage(FileStorageIndex<T> outerInstance) : base(outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			public virtual IList<T> Keys
			{
				get
				{
					return keys;
				}
			}

			protected internal override bool doSome(FileIO file)
			{
				if (!file.exists())
				{
					return true;
				}
				keys = file.takeln<T, BinHeader>(-1, outerInstance.Converter);
				return true;
			}
		}

		private class PutKeyStorage : FileStorage
		{
			internal readonly bool autoFlush;
			internal readonly ICollection<T> keys;
			private readonly FileStorageIndex<T> outerInstance;

			internal PutKeyStorage(FileStorageIndex<T> outerInstance, ICollection<T> keys, bool autoFlush) : base(outerInstance)
			{
				this.outerInstance = outerInstance;
				this.keys = keys;
				this.autoFlush = autoFlush;
			}

			/// <summary>
			/// Runs in four steps. It deletes any stale backup, writes all rows into the backup,
			/// deletes the original, and then moves the backup onto the original path. For example,
			/// an index at "x.idx" is written to "x.idx.bak", which then becomes "x.idx". If any
			/// earlier step sets result to false, the swap is skipped and the original file is left
			/// as it was.
			/// </summary>
			protected internal override bool doSome(FileIO file)
			{
				bool result = true;
				string backup = file.File.Path;
				if (backup != null)
				{
					backup += ".bak"; //$NON-NLS-1$
				}
	
				FileIO backupFile = FileSystem.Instance.get(new AFile(backup));
				// A backup that cannot be deleted marks the result false. Writing still goes
				// ahead, but the final swap will not happen.
				if (backupFile.exists() && !backupFile.delete())
				{
					outerInstance.Logger.error(string.Format("UNABLE TO DELETE TRACK-MEASURE-INDEX FILE \"{0}\" DUE PREVIOUS ERRORS", backupFile), backupFile); //$NON-NLS-1$
					result = false;
				}

				// With no keys nothing is written and the original index file is deleted.
				if (keys == null || keys.Count == 0)
				{
					if (file.exists() && !file.delete())
					{
						outerInstance.Logger.error(string.Format("UNABLE TO DELETE TRACK-MEASURE-INDEX FILE \"{0}\" DUE PREVIOUS ERRORS", file), file); //$NON-NLS-1$
						result = false;
					}
					return result;
				}

				// With autoFlush, each row is written by its own putln call, and failures are
				// counted. Without it, all rows are joined with line breaks and written by a
				// single putln.
				if (autoFlush)
				{
					int errors = 0;
					foreach (T entry in keys)
					{
						string text = outerInstance.Converter.text(entry);
						if (!backupFile.putln(text))
						{
							result = false;
							errors++;
						}
					}
	
					if (errors > 0)
					{
						outerInstance.Logger.error(string.Format("ROWS {0} ERRORS DURING STORING TEXT IN FILE {1}", errors, backupFile), errors, backupFile); //$NON-NLS-1$
						result = false;
					}
				}
				else
				{
					AStringBuilder sb = new AStringBuilder();
					foreach (T entry in keys)
					{
						string text = outerInstance.Converter.text(entry);
						if (sb.Length > 0)
						{
							sb.AppendLine();
						}
						sb.Append(text);
					}
					if (!backupFile.putln(sb.ToString()))
					{
						result = false;
						outerInstance.Logger.error(string.Format("ERRORS DURING STORING TEXT IN FILE {0}", backupFile), backupFile); //$NON-NLS-1$
					}
				}

				// The outcome of deleting the original only goes to the debug log, while the
				// result of the move becomes the return value.
				if (result && backup != null && backupFile != null)
				{
					outerInstance.Logger.debug(file.delete(), string.Format("DELETE OLD FILE \"{0}\" ", file), file); //$NON-NLS-1$ //$NON-NLS-2$
					result = backupFile.move(file.File.Path);
					outerInstance.Logger.debug(result, string.Format("MOVE BACKUP \"{0}\" TO ORIGINAL FILE", backupFile), backupFile); //$NON-NLS-1$ //$NON-NLS-2$
				}

				if (backupFile != null)
				{
					backupFile.dispose();
				}
				return result;
			}
		}

		/// <summary>
		/// The set is created once in the constructor, and loading, pushing and popping all change
		/// this same instance.
		/// </summary>
		private readonly OrderSet<T> keys;
		private bool changes;

		abstract public AFile getFileIndex(int? deviceID, string name);

		public FileStorageIndex(int deviceID, Logger logger, string name, IFileConverter<BinHeader, T> converter)
		{
			this.Name = name;
			changes = false;
			this.Logger = logger;
			this.DeviceID = deviceID;
			this.keys = new OrderSet<T>();
			this.Converter = converter;
		}

		virtual public int DeviceID {get;}

		virtual public OrderSet<T> Keys {get {return keys;}}

		virtual public IFileConverter<BinHeader, T> Converter {get;}


		virtual public Logger Logger {get;}


		/// <summary>
		/// The flag is set by pushKey and popKey. Neither putKeys nor takeKeys resets it.
		/// </summary>
		virtual public bool Changes {get {return changes;}

		}

		virtual public string Name {get;}

		virtual public bool hasKeys()
		{
			return keys != null && keys.Count > 0;
		}

		virtual public int size()
		{
			return keys != null ? keys.Count : 0;
		}

		virtual public void pushKey(T key)
		{
			changes = true;
			keys.add(key);
		}

		virtual public void popKey(T directory)
		{
			changes = true;
			keys.Remove(directory);
		}

		virtual public bool hasChanges()
		{
			return changes;
		}

		virtual public bool putKeys()
		{
			return putKeys(false);
		}

		virtual public bool putKeys(bool autoFlush)
		{
			// The storage keeps a reference to the live key set, not a copy, so it writes whatever
			// the set holds when execute runs.
			PutKeyStorage storage = new PutKeyStorage(this, keys, autoFlush);
			return storage.execute();
		}

		virtual public bool hasKey(T key)
		{
			bool ret = false;
			if (keys != null && keys.Count > 0)
			{
				ISet<T> subSet = keys;
				ret = subSet.Contains(key);
			}
			return ret;
		}

		/// <summary>
		/// With refresh true, the set is cleared first and then reloaded. Without refresh, an empty
		/// set is also reloaded from the file, while a non-empty set is returned as it is. The
		/// result of execute is ignored, so a failed read leaves the set empty.
		/// </summary>
		virtual public OrderSet<T> takeKeys(bool refresh)
		{
			if (refresh)
			{
				keys.Clear();
			}

			if (keys.Count == 0)
			{
				TakeKeyStorage storage = new TakeKeyStorage(this);
				storage.execute();

				// storage.Keys is null when the file did not exist or the read failed, and nothing
				// is added in that case.
				System.Collections.IList list = (System.Collections.IList)storage.Keys;
				if (list != null && list.Count > 0)
				{
					keys.addAll(storage.Keys);
				}
			}
			return keys;
		}
	}
}
