/*
 * Tests that protocol messages survive encoding and decoding. Binary headers go through the
 * encoder factory into bytes and then Base128, and are decoded back the same way. Text headers go
 * through the header converter, and a changed byte or character must fail the CRC so that decoding
 * gives null. Other tests check that the message utility's bit width changes the sampler mask
 * length, that each value format handles values and nulls as text and as bytes, the CRC check
 * values, and unit names across codings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GalviNia.crc;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.encode.format;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.txt;
using TorneLor.utility;
using Xunit;
using Range = GalviNia.message.Range;

namespace Tests.Protocol
{
	public class EncodingTests
	{
		/// <summary>Encodes as MessageBridge.putMessage sends a binary header (bytes, then Base128) and decodes as takeMessage does.</summary>
		internal static byte[] EncodeBin(BinHeader header, IMessageUtility utility)
		{
			var logger = new Logger(4096, "test");
			var factory = new EncodingFactory();
			// The utility is set on the context so that the encoder writes fields at that
			// utility's bit widths.
			var context = new BinEncodeContext<BinHeader, BinMessage>(header, logger) { MessageUtility = utility };
			// The factory picks the encoder for the BinHeader type and this utility; execute fills
			// context.Output with the raw frame bytes.
			factory.getMessageEncoder(typeof(BinHeader), utility).execute(factory, context);
			// Complete stays false if the encoder stopped partway, so a frame is only returned
			// once it is fully built.
			Assert.True(context.Complete);
			return new Base128().Base128Encoding(context.Output);
		}

		internal static BinHeader DecodeBin(byte[] frame, IMessageUtility utility)
		{
			var logger = new Logger(4096, "test");
			var factory = new EncodingFactory();
			// Decoding reverses EncodeBin: the Base128 layer is removed first, then the bytes are
			// parsed.
			var context = new BinDecodeContext<BinHeader, BinMessage>(new Base128().Base128Decoding(frame), logger) { MessageUtility = utility };
			factory.getMessageEncoder(typeof(BinHeader), utility).execute(factory, context);
			// An incomplete decode, such as a CRC mismatch, gives null; the corrupted-frame check
			// in the binary test relies on this.
			return context.Complete ? context.Output : null;
		}

		/// <summary>
		/// Wraps the message in a header with fixed field values, checks every header field after
		/// the trip, and hands back the decoded message.
		/// </summary>
		private static T RoundTrip<T>(T message, IMessageUtility utility = null) where T : BinMessage
		{
			var header = new BinHeader { Message = message, RequestID = 77, DeviceID = 5, MacAddress = 0x0A0B0C0D, Modifier = IModifier.MODIFIER_SET, MessageType = 1 };
			// When no utility is given, the encode and decode sides each get their own new
			// MessageUtility.
			BinHeader back = DecodeBin(EncodeBin(header, utility ?? new MessageUtility()), utility ?? new MessageUtility());
			Assert.NotNull(back);
			// Version is expected to be 1 even though the header never sets it. OperationID is
			// expected to come from the message itself.
			Assert.Equal(new int?[] { 1, 77, 5, 0x0A0B0C0D, message.OperationID, IModifier.MODIFIER_SET, 1 },
				new[] { back.Version, back.RequestID, back.DeviceID, back.MacAddress, back.OperationID, back.Modifier, back.MessageType });
			// IsType checks the exact type, so the decoder must rebuild the same concrete message
			// subclass.
			return Assert.IsType<T>(back.Message);
		}

		[Fact]
		public void BinaryMessagesRoundTripThroughTheBridgeEncoding()
		{
			var time = new DateTime(2024, 5, 6, 7, 8, 9);
			// The negative LocalTimeOffset of -60 checks that signed fields keep their sign.
			var birth = RoundTrip(new BinBirth { DeviceID = 1234, MacAddress = 0x12345678, FirmwareVersion = 71, SenderTime = time, LocalTimeOffset = -60, DeviceClass = 3, DeviceClassMask = 1, DeviceCustomization = 2, BoardRevision = 4 });
			Assert.Equal(new int?[] { 1234, 0x12345678, 71, -60, 3, 1, 2, 4 }, new[] { birth.DeviceID, birth.MacAddress, birth.FirmwareVersion, birth.LocalTimeOffset, birth.DeviceClass, birth.DeviceClassMask, birth.DeviceCustomization, birth.BoardRevision });
			Assert.Equal(time, birth.SenderTime);

			var values = new SortedMap<int?, SamplerMeasureValue>();
			values[1] = new SamplerMeasureValue(IMeasureUnit.DDP_DC, -1250);
			values[4] = new SamplerMeasureValue(IMeasureUnit.I, 300);
			// SamplerMask is never set here, yet 5 is expected back: 5 is 1 | 4, the two keys put
			// into ListMeasureValues.
			var monitor = new SmartMonitor { Battery = 3600, Rs = 5, Dbm = 70, GprsSQ = 20, GsmSQ = 21, SystemRestartCounter = 9, MonitorStatusMask = 2, BootstrapMask = 8 };
			monitor.ListMeasureValues = values;
			var machine = new MachineMonitor { ScadaID = 12, DeviceDateTime = time, SystemLifeTime = 1000, ListenerScada = "127.0.0.1:502", PendingMeasures = 3 };
			var smart = RoundTrip(new BinDeviceSmartMonitor { Monitor = monitor, MachineMonitor = machine });
			Assert.Equal(new int?[] { 3600, 5, 70, 20, 21, 9, 2, 8, 5 }, new[] { smart.Monitor.Battery, smart.Monitor.Rs, smart.Monitor.Dbm, smart.Monitor.GprsSQ, smart.Monitor.GsmSQ, smart.Monitor.SystemRestartCounter, smart.Monitor.MonitorStatusMask, smart.Monitor.BootstrapMask, smart.Monitor.SamplerMask });
			Assert.Equal(new int?[] { 1, 4 }, new List<int?>(smart.Monitor.ListMeasureValues.Keys).ToArray());
			Assert.Equal(new int?[] { IMeasureUnit.DDP_DC, -1250, IMeasureUnit.I, 300 }, new[] { smart.Monitor.ListMeasureValues[1].Unit, smart.Monitor.ListMeasureValues[1].Value, smart.Monitor.ListMeasureValues[4].Unit, smart.Monitor.ListMeasureValues[4].Value });
			Assert.Equal(new int?[] { 12, 1000, 3 }, new[] { smart.MachineMonitor.ScadaID, smart.MachineMonitor.SystemLifeTime, smart.MachineMonitor.PendingMeasures });
			Assert.Equal(time, smart.MachineMonitor.DeviceDateTime);
			Assert.Equal("127.0.0.1:502", smart.MachineMonitor.ListenerScada);
			// NewSmartMonitor was left unset, so it must still be null after decoding.
			Assert.Null(smart.NewSmartMonitor);

			var key = new BinMeasureKey { PageType = 2, MeasureType = 1, BeginDateTime = time, EndDateTime = time.AddDays(1), SamplerMask = 5 };
			var calendar = RoundTrip(new BinMeasureCalendar { Event = new BinMeasureCalendarEvent { Index = 3, State = 1, Key = key, Point = "Point 7", Operator = "op" }, NextEventIndex = 4 });
			var ev = calendar.Event;
			Assert.Equal(new int?[] { 3, 1, 4 }, new[] { ev.Index, ev.State, calendar.NextEventIndex });
			Assert.Equal(("Point 7", "op"), (ev.Point, ev.Operator));
			Assert.Equal(new object[] { 2, 1, time, time.AddDays(1), 5 }, new object[] { ev.Key.PageType, ev.Key.MeasureType, ev.Key.BeginDateTime, ev.Key.EndDateTime, ev.Key.SamplerMask });

			// The CRC32 closing the frame rejects a changed byte.
			var header = new BinHeader { Message = new BinBirth { DeviceID = 1 }, RequestID = 1 };
			byte[] frame = EncodeBin(header, new MessageUtility());
			// This flips the lowest bit of the middle byte of the Base128 frame, so the decoded
			// bytes no longer match their CRC.
			frame[frame.Length / 2] ^= 0x01;
			Assert.Null(DecodeBin(frame, new MessageUtility()));
		}
	
		[Fact]
		public void TextMessagesRoundTripThroughTheHeaderConverter()
		{
			// A single converter serves every text message in this test through the local
			// roundTrip function.
			var converter = new HeaderConverter<TxtMessage, TxtHeader>(typeof(TxtHeader));
			T roundTrip<T>(T message) where T : TxtMessage
			{
				var header = new TxtHeader { Message = message, RequestID = 31, Modifier = 2, MessageType = 1 };
				string text = converter.text(header);
				Assert.NotNull(text);
				TxtHeader back = converter.convert("\u0002" + text + "\u0003", 0);
				Assert.NotNull(back);
				// The expected Version comes from the header that was sent, because it was never
				// set explicitly.
				Assert.Equal(new int?[] { header.Version, 31, message.OperationID, 2, 1 }, new[] { back.Version, back.RequestID, back.OperationID, back.Modifier, back.MessageType });
				// The CRC32 of the text header rejects a changed character.
				int at = text.IndexOf(";31;");
				// Only the request id changes, from 31 to 32; the rest of the text, including its
				// checksum, stays the same.
				Assert.Null(converter.convert(text.Substring(0, at) + ";32;" + text.Substring(at + 4), 0));
				return Assert.IsType<T>(back.Message);
			}

			var user = new TxtUser { UserID = 8, Username = "mrossi", Password = "pw", Fullname = "Mario Rossi", OperatorID = 3, Operator = "ACME", RightsMask = 6, Checksum = "ab12" };
			// Two permissions are pushed, and their order is checked after the trip.
			user.pushPermissions(new List<TxtUserPermission> { new TxtUserPermission { ItemID = 10, ItemTypeID = 2 }, new TxtUserPermission { ItemID = 11, ItemTypeID = 5 } });
			var u = roundTrip(user);
			Assert.Equal(new object[] { 8, "mrossi", "pw", "Mario Rossi", 3, "ACME", 6, "ab12" }, new object[] { u.UserID, u.Username, u.Password, u.Fullname, u.OperatorID, u.Operator, u.RightsMask, u.Checksum });
			Assert.Equal(new int?[] { 10, 2, 11, 5 }, new[] { u.listPermissions()[0].ItemID, u.listPermissions()[0].ItemTypeID, u.listPermissions()[1].ItemID, u.listPermissions()[1].ItemTypeID });
			// Code points above 0xFF, one of them outside the basic plane, come back as they were.
			Assert.Equal("Anna \u263A\U0001F600", roundTrip(new TxtUser { UserID = 9, Fullname = "Anna \u263A\U0001F600" }).Fullname);

			// SCOPE_REQUEST is expected back as 2. Latitude and longitude are compared exactly, so
			// the text form must keep every digit of these doubles.
			var i = roundTrip(new TxtInstallation { Scope = TxtInstallation.SCOPE_REQUEST, ZoneID = 1, ManagerID = 2, PlantID = 3, SystemID = 4, PointID = 5, Progressive = 6, Size = 7, Zone = "North", Manager = "M", Plant = "P", System = "S", Point = "Pt 5", Address = "Via Roma 1", Place = "Milano", PointTypeID = 8, PointKindID = 9, PointControlID = 10, Latitude = 45.4642, Longitude = -9.19, Cable = 2, DeviceID = 1234 });
			Assert.Equal(new object[] { 2, 1, 2, 3, 4, 5, 6, 7, "North", "M", "P", "S", "Pt 5", "Via Roma 1", "Milano", 8, 9, 10, 45.4642, -9.19, 2, 1234 },
				new object[] { i.Scope, i.ZoneID, i.ManagerID, i.PlantID, i.SystemID, i.PointID, i.Progressive, i.Size, i.Zone, i.Manager, i.Plant, i.System, i.Point, i.Address, i.Place, i.PointTypeID, i.PointKindID, i.PointControlID, i.Latitude, i.Longitude, i.Cable, i.DeviceID });

			// The start is two seconds before midnight at the end of a year. Adding five minutes
			// gives a stop of 00:04:58 on the first day of the next year, so the date parts must
			// roll over correctly.
			var start = new DateTime(2023, 12, 31, 23, 59, 58);
			var a = roundTrip(new TxtActivity { ActivityID = 40, ActivityDateTimeStart = start, ActivityDateTimeStop = start.AddMinutes(5), ActivityScope = 2, ActivityStatus = 3, DeviceID = 1234, PointID = 5, ActivityTime = 300, Username = "mrossi" });
			Assert.Equal(new object[] { 40, start, start.AddMinutes(5), 2, 3, 1234, 5, 300, "mrossi" },
				new object[] { a.ActivityID, a.ActivityDateTimeStart, a.ActivityDateTimeStop, a.ActivityScope, a.ActivityStatus, a.DeviceID, a.PointID, a.ActivityTime, a.Username });

			// A binary header also travels as text through the converter, as MeasureCalendarEventIndex stores its events.
			var bin = new HeaderConverter<BinMessage, BinHeader>(typeof(BinHeader));
			var ev = new BinMeasureCalendarEvent { Index = 2, Key = new BinMeasureKey { PageType = 1, MeasureType = 3, BeginDateTime = start, EndDateTime = start.AddHours(1), SamplerMask = 1 }, Point = "P1" };
			// The binary header is turned into text and back, and getContent gives the decoded
			// message as a BinMeasureCalendar.
			var evBack = bin.convert(bin.text(new BinHeader { Message = new BinMeasureCalendar { Event = ev } }), 0).getContent<BinMeasureCalendar>().Event;
			Assert.Equal(new object[] { 2, 1, 3, start, start.AddHours(1), 1, "P1" }, new object[] { evBack.Index, evBack.Key.PageType, evBack.Key.MeasureType, evBack.Key.BeginDateTime, evBack.Key.EndDateTime, evBack.Key.SamplerMask, evBack.Point });
			// Text that does not parse as a header gives null rather than throwing.
			Assert.Null(bin.convert("not a header", 0));
		}

		[Fact]
		public void MessageUtilityDecidesTheSamplerMaskLength()
		{
			// The 8-bit utility writes the smart monitor's sampler mask in one byte, the 16-bit one in two.
			var monitor = new SmartMonitor { Battery = 1 };
			monitor.ListMeasureValues = new SortedMap<int?, SamplerMeasureValue>();
			// The key 1 << 9 is 512, which cannot fit in 8 bits, so the sampler mask needs a
			// second byte under the 16-bit utility.
			monitor.ListMeasureValues[1 << 9] = new SamplerMeasureValue(IMeasureUnit.DDP_AC, 42);
			var header = new BinHeader { Message = new BinDeviceSmartMonitor { Monitor = monitor }, RequestID = 1 };
			// The utilities are chosen by text: "8" gives an 8-bit utility and "G16" a 16-bit one.
			IMessageUtility bits8 = MessageUtilityFactory.getMessageUtilityByText("8"), bits16 = MessageUtilityFactory.getMessageUtilityByText("G16");
			Assert.Equal((8, 16), (bits8.Bits, bits16.Bits));
			// The decoded frames are compared, not the Base128 ones: the 16-bit frame is exactly
			// one byte longer.
			Assert.Equal(new Base128().Base128Decoding(EncodeBin(header, bits8)).Length + 1, new Base128().Base128Decoding(EncodeBin(header, bits16)).Length);
			// It is decoded with the same 16-bit utility, so the two-byte mask is read back whole.
			var back = (BinDeviceSmartMonitor) DecodeBin(EncodeBin(header, bits16), bits16).Message;
			Assert.Equal(1 << 9, back.Monitor.SamplerMask);
			Assert.Equal(42, back.Monitor.ListMeasureValues[1 << 9].Value);
		}

		/// <summary>
		/// The annotation's DeviceType sets the byte width of each format, as the size checks below
		/// show.
		/// </summary>
		private static Property Field(int deviceType) => new Property(typeof(EncodingTests), null, 0) { Annotation = new IEncoder { DeviceType = deviceType } };

		[Fact]
		public void NumberDateRangeAndRecurrentFormatsEncodeValuesAndEmpties()
		{
			// Checks text encoding and decoding, byte encoding with its exact length, and byte
			// decoding. It then checks that null values and empty text give null. The view
			// function maps values before they are compared, for example a Range to a (Start, End)
			// pair.
			void check<T>(BaseFormat format, T value, string text, int deviceType, int size, Func<object, object> view = null)
			{
				view ??= v => v;
				Assert.Equal(text, format.encode(value, null, typeof(T)));
				Assert.Equal(view(value), view(format.decode(text, null, typeof(T))));
				byte[] bytes = format.encodeBytes(value, Field(deviceType), typeof(T));
				Assert.Equal(size, bytes.Length);
				Assert.Equal(view(value), view(format.decodeBytes(bytes, Field(deviceType), typeof(T))));
				Assert.Null(format.encode(null, null, typeof(T)));
				Assert.Null(format.decode("", null, typeof(T)));
				Assert.Null(format.encodeBytes(null, Field(deviceType), typeof(T)));
			}
			// LONG24_TYPE packs the integer into 3 bytes, and the sign of -1234 must survive.
			check<int?>(new IntegerFormat(), -1234, "-1234", IDeviceType.LONG24_TYPE, 3);
			check<long?>(new LongFormat(), 1L << 40, "1099511627776", IDeviceType.LONGLONG_TYPE, 8);
			check<float?>(new FloatFormat(), 2.5f, "2.5", IDeviceType.FLOAT_TYPE, 4);
			check<double?>(new DoubleFormat(), -0.125, "-0.125", IDeviceType.DOUBLE_TYPE, 8);
			var date = new DateTime(2024, 2, 29, 13, 14, 15);
			// The text form is two digits each for year, month, day, hour, minute and second:
			// 2024-02-29 13:14:15 becomes 240229131415.
			check<DateTime?>(new DateFormat(), date, "240229131415", IDeviceType.DATETIME_TYPE, 6);
			// The same date fits in 4 bytes as TIMESERIAL_TYPE, compared with 6 bytes as
			// DATETIME_TYPE.
			check<DateTime?>(new DateFormat(), date, "240229131415", IDeviceType.TIMESERIAL_TYPE, 4);
			check<Range>(new RangeFormat(), new Range { Start = 3, End = 250 }, "3-250", IDeviceType.ULONG_TYPE, 4, r => (((Range) r).Start, ((Range) r).End));
			// The text is the midnight date, the interval and the recurrence name, separated by
			// commas.
			check<RecurrentDate>(new RecurrentDateFormat(), new RecurrentDate { Date = date.Date, Interval = 300, Recurrence = RecurrentDate.RECURRENCE_WEEKLY },
				"240229000000,300," + RecurrentDate.getRecurrenceText(RecurrentDate.RECURRENCE_WEEKLY), IDeviceType.RECURRENTTIME_TYPE, 6);

			// Unsigned types keep the bits; a date of zeros is no date.
			Assert.Equal(0xFFFF, new IntegerFormat().decodeBytes(new byte[] { 0xFF, 0xFF }, Field(IDeviceType.UINT_TYPE), typeof(int?)));
			// The same two 0xFF bytes read as INT_TYPE give -1, while UINT_TYPE gives 65535.
			Assert.Equal(-1, new IntegerFormat().decodeBytes(new byte[] { 0xFF, 0xFF }, Field(IDeviceType.INT_TYPE), typeof(int?)));
			Assert.Null(new DateFormat().decode("000000000000", null, typeof(DateTime?)));
			// Six zero bytes decode to null, just as the all-zero text does.
			Assert.Null(new DateFormat().decodeBytes(new byte[6], Field(IDeviceType.DATETIME_TYPE), typeof(DateTime?)));
			// A recurrent date of zeros decodes to an empty RecurrentDate, not to null.
			Assert.Equal(new RecurrentDate(), new RecurrentDateFormat().decodeBytes(new byte[6], Field(IDeviceType.RECURRENTTIME_TYPE), typeof(RecurrentDate)));
		}

		[Fact]
		public void ChecksumsGiveTheCheckValuesOf123456789()
		{
			// The input "123456789" is the usual check string for CRC algorithms.
			Assert.Equal(0x4B37, new CRC16().calculate("123456789"));
			// The cast is unchecked because 0xCBF43926 is greater than int.MaxValue. The byte and
			// string overloads must agree for ASCII text.
			Assert.Equal(unchecked((int) 0xCBF43926), new CRC32().calculate(System.Text.Encoding.ASCII.GetBytes("123456789")));
			Assert.Equal(unchecked((int) 0xCBF43926), new CRC32().calculate("123456789"));
		}

		[Fact]
		public void MeasureUnitCoderConvertsUnitsBetweenCodings()
		{
			// Under the English coding, DDP_DC is written as "Pd.dc".
			Assert.Equal("Pd.dc", IMeasureUnit.getText(IMeasureUnit.DDP_DC, IMeasureUnit.CODER_STANDARD_ENGLISH));
			Assert.Equal(IMeasureUnit.DDP_AC, IMeasureUnit.getUnitFromText("Pd.ac"));
			// With false, the Italian name "Ddp.ac.sa" is turned into the English coding; with
			// true, the next line turns the English name back into the Italian one.
			Assert.Equal("Pd.ac.ts", IMeasureUnit.ensureMeasureUnit("Ddp.ac.sa", IMeasureUnit.CODER_STANDARD_ENGLISH, false));
			Assert.Equal("Ddp.ac.sa", IMeasureUnit.ensureMeasureUnit("Pd.ac.ts", IMeasureUnit.CODER_STANDARD_ITALY, true));
			// An unknown unit code such as -5 gives "?" instead of throwing.
			Assert.Equal("?", IMeasureUnit.getText(-5, IMeasureUnit.CODER_STANDARD_ITALY));
		}
}
}
