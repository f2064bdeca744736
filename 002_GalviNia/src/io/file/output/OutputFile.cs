/*
 * Rebuilds a received file from payload messages that may arrive out of order. write appends the
 * payload whose progressive number is next and parks later ones in a sorted map. flushMap then
 * drains any run in the map that has become contiguous. process decides whether all packets
 * arrived and compares the file's MD5 with the hash from the message. getFile extracts zip content
 * in place unless the mode keeps it compressed.
 */
using System.Collections.Generic;
using TorneLor.io;
using TorneLor.util;
using TorneLor.utility;
using TorneLor.zip;
using GalviNia.message.mask;
using GalviNia.message.txt;

namespace GalviNia.io.file.output
{
	public class OutputFile
	{
		private readonly IDictionary<int?, TxtFilePayload> mapPayloads;
		private readonly System.IO.Stream output;

		/// <summary>
		/// This is the progressive number of the next payload to append, equal to the count of
		/// packets written so far.
		/// </summary>
		private int currentProgressive;

		protected internal AFile file;

		private bool fileComplete;

		private string fileHash;

		private bool hashCompliant;

		protected internal string messageHash;

		protected internal int packetSize;

		protected internal int totalPackets;

		public OutputFile(AFile file, int packetSize, int totalPackets, string hash)
		{
			this.file = file;
			this.packetSize = packetSize;
			this.totalPackets = totalPackets;
			this.messageHash = hash;
			this.output = file.OpenFile(true);
			mapPayloads = new SortedDictionary<int?, TxtFilePayload>();
		}

		public virtual string FileHash
		{
			get
			{
				return fileHash;
			}
		}

		public virtual bool FileComplete
		{
			get
			{
				return fileComplete;
			}
		}

		public virtual bool HashCompliant
		{
			get
			{
				return hashCompliant;
			}
		}

		public virtual void write(TxtHeader header)
		{
			if (header == null || !header.hasOperationID(413))
			{
				return;
			}
			TxtFilePayload payload = header.getContent<TxtFilePayload>();
			if (payload == null)
			{
				return;
			}
			if (payload.Progressive == currentProgressive)
			{
				WriteBytes(payload);
				currentProgressive++;
				flushMap();
				return;
			}
			else if (payload.Progressive > currentProgressive && payload.Progressive < totalPackets)
			{
				mapPayloads[payload.Progressive] = payload;
			}
		}

		public virtual void close()
		{
		    output?.Dispose();
		}

		public virtual void process()
		{
			fileComplete = currentProgressive == totalPackets;
			if (fileComplete)
			{
				fileHash = DigestorMD5.digestMD5(file);

				hashCompliant = fileHash.Equals(messageHash);
			}
		}

		public virtual AFile getFile(int? transferMode)
		{
			AFile outputFile = file;
			if (transferMode.HasValue)
			{
				if (!BitMaskUtility.areBitsSet(IFileTransferMode.KEEP_COMPRESSED, transferMode.Value))
				{
					IUnzipper unzipper = null;
					if (BitMaskUtility.areBitsSet(IFileTransferMode.MODE_ZIP, transferMode.Value))
					{
						unzipper = new ZipUnzipper();
					}
					if (unzipper != null)
					{
						unzipper.Extract(file.Path, file.Path);
					}
				}
			}
			return outputFile;
		}

		private void flushMap()
		{
			if (mapPayloads.Count > 0)
			{
				// Example: with 0–2 written and 4, 5 and 7 parked, nothing drains until 3 arrives.
				// Then 3 is written directly, 4 and 5 follow here, and the walk stops at 7.
				// Entries stay in the map, so older ones are skipped by the check below.
				if (mapPayloads.ContainsKey(currentProgressive))
				{
					IEnumerator<TxtFilePayload> iteratorPayload = mapPayloads.Values.GetEnumerator();
					while (iteratorPayload.MoveNext())
					{
						TxtFilePayload payload = iteratorPayload.Current;
						if (payload != null)
						{
							if (payload.Progressive < currentProgressive)
							{
								continue;
							}
							if (payload.Progressive == currentProgressive)
							{
								WriteBytes(payload);
								currentProgressive++;
							}
							else
							{
								break;
							}
						}
					}
				}
			}
		}

		private void WriteBytes(TxtFilePayload txtFilePayload)
		{
			foreach (var @byte in txtFilePayload.Data.Bytes)
			{
				output.WriteByte(System.Convert.ToByte((byte) @byte));
			}
		}
	}
}
