/*
 * Turns an Intel HEX firmware file into address groups of at most 512 bytes, each holding 32-bit
 * words. The constructor selects the Microchip address window, and setArmHex can replace it before
 * execute runs. execute calls getListAddresses. That method has importPic32HexFile validate the
 * file, decode its data records into a dense byte array or a sparse byte map, and wrap the result
 * in a decoder. It then walks the decoder in 512-byte steps, packs bytes into words, marks
 * all-0xFF groups as blank pages and disposes the decoder. An error at any stage is logged and
 * yields a null list.
 */
namespace GalviNia.io
{
	using System;
	using GalviNia.logger;
	using GalviNia.message.bin;

	public class HexReader
	{

		private const int BYTES_PER_MESSAGE = 512;
		private const int MAX_CHECKSUM = 255;
		/// <summary>
		/// Size of the dense buffer used when singlePages is false; decoded byte offsets from
		/// fullAddressMin index into it.
		/// </summary>
		private const int MAX_BYTES = 524288;

		/// <summary>
		/// Each FULL_ADDRESS_MIN equals its HI_ADDRESS_MIN times 65536 (7424 * 65536 = 486539264,
		/// 2048 * 65536 = 134217728), so offset 0 is the first byte of the lowest accepted 64 KB
		/// segment.
		/// </summary>
		private const long MICROCHIP_HI_ADDRESS_MIN = 7424L;
		private const long MICROCHIP_HI_ADDRESS_MAX = 7432L;
		private const long MICROCHIP_FULL_ADDRESS_MIN = 486539264L;
		private const long MICROCHIP_CODE_AREA = 2634022912L;

		private const long ARM_HI_ADDRESS_MIN = 2048L;
		private const long ARM_HI_ADDRESS_MAX = 2064L;
		private const long ARM_FULL_ADDRESS_MIN = 134217728L;
		private const long ARM_CODE_AREA = 0L;

		/// <summary>
		/// When true, data records are kept whatever their upper address bits.
		/// </summary>
		private readonly bool bootloaderPass;
		private readonly FileIO hexFile;
		private System.Collections.Generic.List<BinFirmwareAddress> listAddresses;
		/// <summary>
		/// When true, bytes go into a sorted map keyed by offset instead of the dense buffer, and
		/// groups start at each run of consecutive offsets.
		/// </summary>
		private readonly bool singlePages;

		private long hiAddressMin;
		private long hiAddressMax;
		private long fullAddressMin;
		private long codeArea;

		public HexReader(FileIO hexFile, bool singlePages, bool bootloaderPass)
		{
			this.hexFile = hexFile;
			this.singlePages = singlePages;
			this.bootloaderPass = bootloaderPass;
			// Microchip is the default window; setArmHex must be called after construction and
			// before execute to switch it.
			setMicrochipHex();
		}

		/// <summary>
		/// Null until execute has run, and null after it if reading or conversion failed.
		/// </summary>
		public virtual System.Collections.Generic.List<BinFirmwareAddress> ListAddresses
		{
			get
			{
				return listAddresses;
			}
		}

		public virtual void execute()
		{
			listAddresses = getListAddresses(hexFile);
		}

		/// <summary>
		/// Obtains a list of all 512-bytes-maximum address group of the firmware update.<br>
		/// Each address group have the assigned absolute address obtained by hex file reading,
		/// the firmware page. </summary>
		/// <returns> the list addresses </returns>
		private System.Collections.Generic.List<BinFirmwareAddress> getListAddresses(FileIO hexFile)
		{
			HexReader.HexByteArrayDecode coded = importPic32HexFile(hexFile);
			if (coded == null)
			{
				return null;
			}

			System.Collections.Generic.ISet<long?> setNewAddresses = new System.Collections.Generic.SortedSet<long?>();
			System.Collections.Generic.List<BinFirmwareAddress> listAddressGroups = new System.Collections.Generic.List<BinFirmwareAddress>();
			try
			{
				// Subtraction and addition bind tighter than &, so the offset from fullAddressMin
				// is rounded up to a multiple of 4. For an offset of 10 this gives 10 + 3 = 13 &
				// -4 = 12 bytes.
				int maxByteCount = (int)(coded.MaxAddress - fullAddressMin + 3L & -4L);
				// The array decoder yields only start 0; the map decoder yields the first offset
				// of every run of consecutive keys.
				foreach (int firstByte in coded.ListIndexes)
				{
					// A run ends at the first missing byte or at the rounded end; with the array
					// decoder every index below MAX_BYTES exists, so the rounded end is the limit
					// there.
					for (int currByte = firstByte; coded.hasByte(currByte) && currByte < maxByteCount; currByte += BYTES_PER_MESSAGE)
					{
						// The last group takes what remains: with maxByteCount 1200, groups start
						// at offsets 0, 512 and 1024 and hold 512, 512 and 176 bytes.
						long currByteCount = maxByteCount - currByte;
						if (currByteCount > 512L)
						{
							currByteCount = 512L;
						}

						// This only trips when a run starts at an offset that is not a multiple of
						// 4, which the map decoder permits.
						if (currByteCount % 4L != 0L)
						{
							LoggingException.throwException("ERRORS CREATING FIRMWARE ADDRESSES DUE BYTECOUNT %d MODULE 4 MUST BE ZERO!", currByteCount);
						}

						int intCount = (int)(currByteCount / 4L);
						long integerAddress = codeArea + currByte;
						System.Collections.Generic.List<long?> listData = new System.Collections.Generic.List<long?>();
						bool blankData = true;
						long integerValue = 0L;
						int byteIndex = 0;
						// Bytes are packed little-endian, first byte lowest: 0x01, 0x02, 0x03,
						// 0x04 becomes 0x04030201.
						for (int i = 0; i < currByteCount; i++)
						{
							int byteNr = currByte + i;
							long @byte = coded.getByte(byteNr);
							if (@byte == -1)
							{
								LoggingException.throwException(string.Format("ERRORS CREATING FIRMWARE ADDRESSES DUE BYTE[{0}] DOES NOT EXIST!", byteNr), byteNr);
							}

							// A group is blank only if every byte is 0xFF, the fill value of the
							// dense buffer.
							if (@byte != 0xFF)
							{
								blankData = false;
							}

							@byte <<= (byteIndex * 8);
							integerValue |= @byte;
							byteIndex++;
							if (byteIndex == 4)
							{
								listData.Add(integerValue);
								integerValue = 0L;
								byteIndex = 0;
							}
						}

						// Guards against two runs of the map decoder stepping onto the same
						// offset.
						if (setNewAddresses.Contains(integerAddress))
						{
							LoggingException.throwException(string.Format("ERRORS CREATING FIRMWARE ADDRESSES DUE ALREADY-SET-ADDRESSES ALREADY CONTAINS ADDRESS [{0}]!", integerAddress), integerAddress);
						}

						BinFirmwareAddress address = new BinFirmwareAddress();
						address.Address = integerAddress;
						address.FirmwarePage = new int?(blankData ? 34 : 2);
						address.Size = intCount;
						BinFirmwarePage page = null;
						if (blankData)
						{
							page = new BinFirmwareBlankPage();
							listData.Clear();
						}
						else
						{
							page = new BinFirmwareDataPage(listData);
						}

						address.Page = page;
						listAddressGroups.Add(address);
						setNewAddresses.Add(integerAddress);
					}
				}
			}
			catch (Exception exc)
			{
				LoggingException.exception(exc);
				listAddressGroups = null;
			}
			finally
			{
				if (coded != null)
				{
					coded.dispose();
				}
			}

			return listAddressGroups;
		}

		/// <summary>
		/// Decodes a ascii-format hex array of Pic32 microcontroller into its hex values.
		/// The most significative part of the firmware will be put into the first positions of decoded hex array.
		/// </summary>
		/// <param name="hexFile"> the hex file to read </param>
		/// <returns> a <seealso cref="HexByteArrayDecode"/> object with the hex bytes </returns>
		public virtual HexReader.HexByteArrayDecode importPic32HexFile(FileIO hexFile)
		{
			// Sparse store used when singlePages is true; keys are byte offsets from
			// fullAddressMin.
			System.Collections.Generic.SortedDictionary<int?, int?> mapBytes = new System.Collections.Generic.SortedDictionary<int?, int?>();
			int[] bytes = null;
			long maxAddress = 0L;
			try
			{
				// Verifies that format of hex file is correct
				if (!validateHexFile(hexFile))
				{
					LoggingException.throwException(string.Format("HEX FILE \"{0}\" DOES NOT RESPECT HEX INTEL FORMAT DUE PREVIOUS ERRORS!", hexFile), hexFile);
				}

				if (!singlePages)
				{
					// Unwritten positions keep 255 (0xFF), so gaps inside the image read as erased
					// bytes rather than missing ones.
					bytes = new int[MAX_BYTES];
					for (int i = 0; i < bytes.Length; i++)
					{
						bytes[i] = MAX_CHECKSUM;
					}
				}

				System.Collections.Generic.IList<string> fileLines = hexFile.takeln(-1);
				if (fileLines == null || fileLines.Count == 0)
				{
					LoggingException.throwException(string.Format("ERRORS VALIDATING HEX FORMAT OF FILE \"{0}\" DUE FILE IS EMPTY!", hexFile), hexFile);
				}

				int rowIndex = 0;
				// Upper 16 address bits from the latest type 04 record; 0 until one appears.
				long hi = 0L;
				bool endfound = false;
				foreach (string line in fileLines)
				{
					if (!endfound)
					{
						rowIndex++;
						char headerChar = '\0';
						if (line.Length > 0)
						{
							headerChar = line[0];
						}

						if (headerChar == ':')
						{
							// :10246200464C5549442050524F46494C4500464C33
							int byteCount = TorneLor.utility.MathUtility.getIntHex(line, 1, 2, true);
							// Addition binds tighter than &, so this is (65536 + field) & 0xFFFF,
							// the record's 16-bit address field.
							long lo = 65536L + TorneLor.utility.MathUtility.getLongHex(line, 3, 4, false) & 0x000000000000FFFFL;
							int recordType = TorneLor.utility.MathUtility.getIntHex(line, 7, 2, true);
							string data = TorneLor.utility.StringUtility.substring(line, 9, 9 + byteCount * 2 + 1);
							switch (recordType)
							{
								case 0x00 : // ":00" DATA = MEMORY ADDRESS AND VALUE TYPE
									// Outside bootloader mode, data records whose upper bits fall
									// outside hiAddressMin..hiAddressMax are skipped.
									if (!bootloaderPass && (hi < hiAddressMin || hi > hiAddressMax))
									{
										break;
									}

									// Example: hi 7424 and lo 0x0010 give 486539280, so under the
									// Microchip window the record's bytes land at offsets 16
									// upward.
									long fullAddress = hi * 65536L + (lo & 0x00000000FFFFFFFFL);
									// ":23246200464C5549442050524F46494C450043300000434300000000000000803F00000000000000000000000000000000FF",
									for (int i = 0; i < byteCount; i++)
									{
										int byteIndex = (int)(fullAddress - fullAddressMin + i);
										int hexValue = TorneLor.utility.MathUtility.getIntHex(data, i * 2, 2, true);
										if (singlePages)
										{
											mapBytes[byteIndex] = hexValue;
										}
										else
										{
											bytes[byteIndex] = hexValue;
										}
									}

									// maxAddress ends one past the highest byte written; a 4-byte
									// record at 486539280 raises it to 486539284.
									fullAddress += byteCount;
									if (fullAddress > maxAddress)
									{
										maxAddress = fullAddress;
									}
									break;

								case 0x01 : // ":00" END OF FILE
									endfound = true;
									break;

								case 0x04 : // ":02"
									// EXTENDED LINEAR RECORD THAT DEFINES OFFSET OF THE NEXT MEMORY ADDRESSES
									hi = 65536L + TorneLor.utility.MathUtility.getLongHex(line, 9, 4, false) & 0x000000000000FFFFL;
									break;

								default : // UNKNOWN RECORD STYLE
									break;
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Emptying both stores and setting maxAddress to -1 ensures no decoder is built,
				// so null is returned.
				LoggingException.exception(exc);
				bytes = null;
				mapBytes.Clear();
				maxAddress = -1;
			}

			HexByteArrayDecode decoderPic32 = null;
			// The dense buffer wins when present; either decoder needs at least one kept data
			// record, otherwise null is returned.
			if (bytes != null && maxAddress > 0)
			{
				decoderPic32 = new HexByteArrayDecode(this, bytes);
			}
			else if (mapBytes != null && mapBytes.Count > 0 && maxAddress > 0)
			{
				decoderPic32 = new HexByteMapDecode(this, mapBytes);
			}

			if (decoderPic32 != null)
			{
				decoderPic32.MaxAddress = maxAddress;
			}

			return decoderPic32;
		}

		/// <summary>
		/// Returns false after logging if the file is empty, a checksum fails, a line starts with
		/// an unknown character or the last line is not an end-of-file record.
		/// </summary>
		private bool validateHexFile(FileIO hexFile)
		{
			bool isValid = true;
			try
			{
				System.Collections.Generic.IList<string> fileLines = hexFile.takeln(-1);
				if (fileLines == null || fileLines.Count == 0)
				{
					LoggingException.throwException(string.Format("ERRORS VALIDATING HEX FORMAT OF FILE \"{0}\" DUE FILE IS EMPTY!", hexFile), hexFile);
				}

				int rowIndex = 0;
				foreach (string line in fileLines)
				{
					rowIndex++;
					char headerChar = '\0';
					if (line.Length > 0)
					{
						headerChar = line[0];
					}

					int recordType = 0;
					switch (headerChar)
					{
						case ':' : //":21214500504F524BE00431463232204649524D57415245005355625F6264342E50726F636573736F724C69622E687A79343534"
							recordType = TorneLor.utility.MathUtility.getIntHex(line, 7, 2, true);
							int byteCount = TorneLor.utility.MathUtility.getIntHex(line, 1, 2, true);
							long address = TorneLor.utility.MathUtility.getLongHex(line, 3, 4, false);
							int checksum = 0;
							// The sum covers count, both address bytes, type, data and trailing
							// checksum, byteCount + 5 bytes read from position 1.
							for (int i = 0; i <= byteCount + 4; i++)
							{
								checksum += TorneLor.utility.MathUtility.getIntHex(line, 2 * i + 1, 2, true);
							}

							// Record bytes must sum to 0 modulo 256: for ":00000001FF", 0x00 +
							// 0x00 + 0x00 + 0x01 + 0xFF = 0x100, whose low byte is 0.
							if ((checksum & MAX_CHECKSUM) != 0)
							{
								LoggingException.throwException(string.Format("CHECKSUM ERROR FOR LINE \"{0}\" AT ROW INDEX {1} DUE CHECKSUM {2} EXCEED OF MAX VALUE {3}", line, rowIndex, checksum, MAX_CHECKSUM), line, rowIndex, checksum, MAX_CHECKSUM);
							}

							break;

						// Empty lines and lines starting with whitespace pass unchecked and keep
						// recordType 0.
						case '\0' :

						case '\t' :

						case '\n' :

						case '\r' :

						case ' ' :
							break; // WHITESPACES (NEW-LINE,...) CHARACTERS   
						default : // UNKNOWN RECORD STYLE
							LoggingException.throwException(string.Format("HEADER CHARACTER \"{0}\" DOES NOT RECOGNIZE IN HEX FORMAT!", headerChar), headerChar);
							break;
					}

					// Lines after the first end-of-file record are not checked.
					if (recordType == 0x01) // ":00" END OF FILE
					{
						break;
					}

					// Reaching the last line without an end-of-file record fails validation.
					if (rowIndex >= fileLines.Count)
					{
						LoggingException.throwException("UNEXPECTED END OF HEX FILE AT ROW INDEX %d", rowIndex);
					}
				}
			}
			catch (Exception exc)
			{
				LoggingException.exception(exc);
				isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// Sets the address window and code base used by the next execute call.
		/// </summary>
		public void setMicrochipHex() // PIC32 MICROCONTROLLER
		{
			hiAddressMin = MICROCHIP_HI_ADDRESS_MIN;
			hiAddressMax = MICROCHIP_HI_ADDRESS_MAX;
			fullAddressMin = MICROCHIP_FULL_ADDRESS_MIN;
			codeArea = MICROCHIP_CODE_AREA;
		}

		public void setArmHex() // ARM MICROCONTROLLER
		{
			hiAddressMin = ARM_HI_ADDRESS_MIN;
			hiAddressMax = ARM_HI_ADDRESS_MAX;
			fullAddressMin = ARM_FULL_ADDRESS_MIN;
			codeArea = ARM_CODE_AREA;
		}

		/// <summary>
		/// Sparse decoder over the map filled when singlePages is true; absent offsets read as -1,
		/// so hasByte ends a run at any gap.
		/// </summary>
		private class HexByteMapDecode : HexReader.HexByteArrayDecode
		{
			private readonly HexReader outerInstance;

			internal readonly System.Collections.Generic.SortedDictionary<int?, int?> mapBytes;

			internal HexByteMapDecode(HexReader outerInstance, System.Collections.Generic.SortedDictionary<int?, int?> mapBytes) : base(outerInstance, null)
			{

				this.outerInstance = outerInstance;
				this.mapBytes = mapBytes;
			}

			public override System.Collections.Generic.IList<int> ListIndexes
			{
				get
				{
					System.Collections.Generic.IList<int> listIndexes = new System.Collections.Generic.List<int>();
					if (mapBytes != null && mapBytes.Count > 0)
					{
						// A key opens a run when it does not follow the previous key by one: keys
						// 0, 1, 2, 10, 11 give starts 0 and 10.
						int gap = 0;
						foreach (int? nextIndex in mapBytes.Keys)
						{
							int value = nextIndex.Value;
							if (value != gap + 1)
							{
								listIndexes.Add(value);
							}

							gap = value;
						}
					}

					return listIndexes;
				}
			}

			/// <summary>
			/// An absent key makes the indexer throw KeyNotFoundException, which is caught and
			/// turned into -1.
			/// </summary>
			public override int getByte(int index)
			{
				int? @byte;
				int? nullable;
				@byte = default(int?);
				try
				{
					nullable = mapBytes[index];
				}
				catch (Exception)
				{
					nullable = default(int?);
				}
				@byte = nullable;
				if (@byte != null)
				{
					return @byte.Value;
				}

				return -1;
			}

			public override void dispose()
			{
				base.dispose();
				if (mapBytes != null)
				{
					mapBytes.Clear();
				}
			}
		}
		/// <summary>
		/// Dense decoder indexed by byte offset from fullAddressMin; the map decoder extends it and
		/// passes a null array.
		/// </summary>
		public class HexByteArrayDecode
		{
			private readonly HexReader outerInstance;

			internal int[] bytes;
			internal long maxAddress = 0L;

			internal HexByteArrayDecode(HexReader outerInstance, int[] bytes)
			{
				this.outerInstance = outerInstance;
				this.bytes = bytes;
			}

			public virtual long MaxAddress
			{
				get
				{
					return maxAddress;
				}
				set
				{
					maxAddress = value;
				}
			}

			/// <summary>
			/// The whole buffer forms a single run starting at offset 0.
			/// </summary>
			public virtual System.Collections.Generic.IList<int> ListIndexes
			{
				get
				{
					return new System.Collections.Generic.List<int>(new int[]{ 0 });
				}
			}

			public virtual bool hasByte(int index)
			{
				return getByte(index) != -1;
			}

			/// <returns> the byte at <code>index</code> position. Returns -1 if the byte does not exist. </returns>
			public virtual int getByte(int index)
			{
				int @byte = -1;
				try
				{
					@byte = bytes[index];
				}
				catch (Exception)
				{
					@byte = -1;
				}
				return @byte;
			}

			/// <summary>
			/// Afterwards every getByte returns -1, so the decoder cannot be reused.
			/// </summary>
			public virtual void dispose()
			{
				bytes = null;
			}
		}
	}
}
