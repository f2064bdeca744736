/*
 * Moves a file between two peers over a MessageBridge as numbered packets, with putFile on the
 * sending side and takeFile on the receiving side. The sender cuts the file into packetSize chunks
 * and asks the receiver which packets it already holds. It then streams blocks of at most
 * blockSize packets, ending each block with a closing request and a session check whose reply
 * lists the packets received, and retries the rest until none remain or progress stalls. The
 * receiver runs a state machine over control messages (hasOperationID(412)) and payloads
 * (hasOperationID(413)), saves each session through TempFile under the hash, and on a store
 * request rebuilds the final file and checks completeness and hash.
 */
using System;
using System.Collections.Generic;
using GalviNia.message;
using Range = GalviNia.message.Range;
using GalviNia.message.txt;
using GalviNia.io.@file.input;
using GalviNia.io.@file.output;
using GalviNia.utility;
using GalviNia.logger;
using GalviNia.io.ethernet;

namespace GalviNia.io.file
{

	/// <summary>
	/// Each run of putFile or takeFile keeps its transfer progress in its own locals; the instance
	/// holds only the bridge, the logger and the two sizing values.
	/// </summary>
	public class FileTransferBridge
	{

		/// <summary>
		/// Counts sender rounds without progress, restarting from MAX_REPLIES - 1 after each round
		/// that changes the unsent count; with 4, putFile gives up after three rounds in a row that
		/// leave setUnsent the same size.
		/// </summary>
		private const int MAX_REPLIES = 4;
		private const int PACKET_SIZE = 1024;
		/// <summary>
		/// Default packets per block on the sender; takeFile and takeStreaming reuse this constant,
		/// not the blockSize field, as their countdown of missing or unrecognised messages.
		/// </summary>
		private const int BLOCK_SIZE = 10;

		/// <summary>
		/// Receiver states for takeFile; on the sending side the same values also appear as
		/// TransferScope codes or as the first argument of newTxtRequest.
		/// </summary>
		private const int SERVER_STATE_INIT = 0;
		private const int SERVER_STATE_READY = 1;
		private const int SERVER_STATE_STREAMING = 3;
		private const int SERVER_STATE_CLOSE_STREAMING = 4;

		/// <summary>
		/// Packets moved from setUnsent per round by populateUnsentBlock; zero or less gives empty
		/// blocks, so nothing is sent and putFile stops after MAX_REPLIES rounds.
		/// </summary>
		private int blockSize;
		private readonly MessageBridge<EthernetIO> bridge;
		private readonly Logger logger;
		/// <summary>
		/// Bytes per packet: used to slice the InputFile, to size the read buffer and announced to
		/// the receiver as TxtFileControl.PacketSize.
		/// </summary>
		private int packetSize;

		public FileTransferBridge(MessageBridge<EthernetIO> bridge, Logger logger)
		{
			this.bridge = bridge;
			this.logger = logger;
			packetSize = PACKET_SIZE;
			blockSize = BLOCK_SIZE;
		}

		public virtual int BlockSize
		{
			get
			{
				return blockSize;
			}
			set
			{
				this.blockSize = value;
			}
		}

		/// <summary>
		/// Not validated; InputFileFactory gets this value once at the start of putFile, while
		/// putStreamingReading reads it again for every block.
		/// </summary>
		public virtual int PacketSize
		{
			get
			{
				return packetSize;
			}
			set
			{
				this.packetSize = value;
			}
		}


		/// <summary>
		/// Sends one control request with TransferScope SERVER_STATE_INIT and reports whether a
		/// reply arrived with ResponseSuccess; putFile does not call it.
		/// </summary>
		public virtual bool initServerCommunication()
		{

			bool success = false;

			logger.debug("INIT SERVER COMMUNICATION");

			TxtFileControl message = new TxtFileControl();
			message.TransferScope = SERVER_STATE_INIT;
			TxtHeader request = bridge.newTxtRequest(message);
			TxtHeader response = bridge.putTxtRequest<TxtFileControl>(request, typeof(TxtFileControl));
			success = (response != null) && response.ResponseSuccess;

			logger.debug(success, (object)string.Format("INITIALIZE COMMUNICATION BETWEEN CLIENT AND SERVER USING BRIDGE: {0}", bridge.Description), bridge.Description);

			return success;
		}

		/// <summary>
		/// Returns true only when the last control request after streaming gets a successful reply.
		/// A null file, or an InputFile that is null or invalid, returns false before anything is
		/// sent. transferMode goes both to InputFileFactory and into each control message's Mode,
		/// which the receiver compares in areMessageEquals.
		/// </summary>
		public virtual bool putFile(TorneLor.io.AFile file, int? transferMode, IFileTransferListener listener)
		{

			bool success = false;

			if (file == null)
			{
				logger.error("UNABLE TO TRANSFER FILE, FILE NOT EXIST");
				return success;
			}

			logger.debug("START PROCESSING INPUT-FILE");
			InputFile inputFile = InputFileFactory.createInputFile(file, packetSize, transferMode);
			if (inputFile == null || !inputFile.ValidFile)
			{
				logger.error("UNABLE TO TRANSFER FILE, TRANSFER MODE NOT SUPPORTED");
				return success;
			}

			int totalPackets = inputFile.TotalPackets;
			logger.debug(string.Format("INPUT-FILE PROCESSED: NAME \"{0}\", HASH \"{1}\", TOTAL-PACKETS: {2}, PACKET-SIZE: {3}, INPUT-MODE: {4}", inputFile.Name, inputFile.Hash, totalPackets, packetSize, inputFile.GetType()), inputFile.Name, inputFile.Hash, totalPackets, packetSize, inputFile.GetType());

			FileTransferStatistics stats = new FileTransferStatistics(packetSize, totalPackets, listener, logger);
			stats.init();

			// Packet indices move between these sets: setUnsent still to send, setBlock the
			// current round, setSent confirmed; SortedSet keeps iteration ascending, so blocks go
			// out lowest index first.
			ISet<int?> setBlock = new SortedSet<int?>();
			ISet<int?> setUnsent = new SortedSet<int?>();
			ISet<int?> setSent = new SortedSet<int?>();

			// Every index from 0 to totalPackets - 1 starts unsent; with totalPackets 0 the loop
			// below is skipped and putFile goes straight to the last request.
			populateStartingBlocks(setUnsent, totalPackets);

			TxtFileControl fileControl = new TxtFileControl();
			fileControl.Name = inputFile.Name;
			fileControl.Hash = inputFile.Hash;
			fileControl.Mode = transferMode;
			fileControl.TransferScope = SERVER_STATE_READY;
			fileControl.PacketSize = packetSize;
			fileControl.TotalPackets = totalPackets;

			// The opening request describes the file; its reply either sets ScopeSuccessResult,
			// with nothing to resume, or lists ranges the receiver already holds, which move from
			// setUnsent to setSent. A missing or failed reply leaves every packet to be sent.
			TxtHeader fileRequest = bridge.newTxtRequest(SERVER_STATE_READY, fileControl);
			TxtHeader fileResponse = bridge.putTxtRequest<TxtFileControl>(fileRequest, typeof(TxtFileControl));

			if ((fileResponse != null) && fileResponse.ResponseSuccess)
			{
				fileControl = fileResponse.getContent<TxtFileControl>();
				if (fileControl.ScopeSuccessResult)
				{
					logger.debug("STARTING TRANSFER FILE: NO RESUME FOUND");
				}
				else
				{
					IList<Range> ranges0 = fileControl.ListSuccessPackets;
					if (ranges0 == null)
					{
						ranges0 = new List<Range>(0);
					}

					logger.debug(string.Format("STARTING TRANSFER FILE: TRY RESUME {0} RANGES OF PACKETS", ranges0.Count), ranges0.Count);

					populateResumedSentBlock(setUnsent, setSent, ranges0);
				}

				// Starts the statistics from the resumed count; skipped when the opening reply
				// fails.
				stats.tick(setSent.Count);
			}

			// True while sending may continue; putStreamingReading returns false on a read error,
			// a failed putTxtMessage or a closed bridge.
			bool abortWithNoReply = true;
			// Starting at -1 makes the first round always count as progress, setting countReplies
			// to MAX_REPLIES - 1.
			int lastCount = -1;
			int countReplies = MAX_REPLIES;
			while (abortWithNoReply && countReplies > 0 && setUnsent.Count > 0 && bridge.Open)
			{

				populateUnsentBlock(setUnsent, setBlock);
				abortWithNoReply = putStreamingReading(inputFile, setBlock, setUnsent, setSent, totalPackets, logger);

				stats.tick(setSent.Count);

				// Progress is judged by the size of setUnsent after the round; populateSentBlock
				// puts unconfirmed packets back, so a round with no confirmations leaves the size
				// unchanged and uses up one retry.
				if (lastCount != setUnsent.Count)
				{
					countReplies = MAX_REPLIES - 1;
					lastCount = setUnsent.Count;
					logger.info("REMAINING %d MESSAGES UNSENT, %d MESSAGES ALREADY SENT OR RECOVERED..", setUnsent.Count, setSent.Count);
				}
				else
				{
					countReplies--;
				}
			}

			// A stop from putStreamingReading returns false without the last control request.
			if (!abortWithNoReply)
			{
				logger.error("FORCEFULLY EXIT DUE NO FILE CONFIRMATION RECEIVED");
				stats.complete(success);
				inputFile.close();
				return success;
			}

			// Reached after three rounds in a row confirmed nothing; lastCount then equals the
			// number of packets still unsent.
			if (countReplies <= 0)
			{
				logger.error("UNABLE TO SEND %d FILE MESSAGES DUE MAX REPLIES %d EXCEEDED!", lastCount, MAX_REPLIES);
				stats.complete(success);
				inputFile.close();
				return success;
			}

			// A last control request repeating the file description with TransferScope
			// SERVER_STATE_INIT; only ResponseSuccess of its reply decides the return value.
			fileControl = new TxtFileControl();
			fileControl.Name = inputFile.Name;
			fileControl.Hash = inputFile.Hash;
			fileControl.Mode = transferMode;
			fileControl.TransferScope = SERVER_STATE_INIT;
			fileControl.PacketSize = packetSize;
			fileControl.TotalPackets = totalPackets;

			fileRequest = bridge.newTxtRequest(SERVER_STATE_READY, fileControl);
			fileResponse = bridge.putTxtRequest<TxtFileControl>(fileRequest, typeof(TxtFileControl));
			if ((fileResponse != null) && fileResponse.ResponseSuccess)
			{
				success = true;
				logger.debug("SEND FILE COMPLETE WITH SUCCESS");
			}
			else
			{
				logger.error("ERROR TERMINATING FILE TRANSFER. UNABLE TO STORE FILE");
			}

			stats.complete(success);

			if (inputFile != null)
			{
				inputFile.close();
			}

			return success;
		}

		/// <summary>
		/// Sends one block, then asks the receiver which of its packets arrived and updates the
		/// three sets from the reply. Returns false when the bridge is closed, a packet cannot be
		/// read or putTxtMessage returns false; then no closing or session request is sent and the
		/// sets are not updated. An empty block returns true without sending anything.
		/// </summary>
		private bool putStreamingReading(InputFile file, ISet<int?> setBlock, ISet<int?> setUnsent, ISet<int?> setSent, int totalPackets, Logger logger)
		{

			if (setBlock == null || setBlock.Count == 0)
			{
				logger.error("ABORT STREAMING BECAUSE BLOCK SIZE IS EMPTY!");
				return true;
			}

			bool abortWithNoReply = true;

			int? packet = null;
			TxtFilePayload filePayload = null;
			TxtHeader fileRequest = null;
			TxtHeader fileResponse = null;
			TxtFileControl fileControl = null;

			byte[] bytes = new byte[packetSize];
			int readsize = -1;
			int i = 0;
			int blocks = setBlock.Count;
			foreach (int? indexBlock in setBlock)
			{

				if (!bridge.Open || !abortWithNoReply)
				{
					break;
				}

				packet = indexBlock;
				// A negative count from read marks a failed read and stops the block.
				readsize = file.read(bytes, packet.Value);
				if (readsize > -1)
				{
					// A short read replaces the buffer with a copy cut to readsize, e.g. 1024-byte
					// packets over a 2500-byte file give 452 bytes for packet 2.
					if (readsize < bytes.Length)
					{
						bytes = Arrays.CopyOf(bytes, readsize);
						logger.debug("FITTING LAST PACKET BYTES");
					}

					// Progressive and Size place the packet in the whole file, SequenceProgressive
					// and SequenceSize place it in this block; the receiver takes SequenceSize
					// from the first payload as the count expected in the session.
					filePayload = new TxtFilePayload();
					filePayload.Progressive = packet;
					filePayload.Size = totalPackets;
					filePayload.SequenceProgressive = i;
					filePayload.SequenceSize = blocks;
					filePayload.Data = new ByteArray(bytes);

					fileRequest = bridge.newTxtRequest(2, filePayload);
					logger.debug(string.Format("SENDING PACKET {0} OF SEQUENCE {1} OF {2}..", packet, i, blocks), packet, i, blocks);

					long timestampTXstart = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();
					// This boolean is the only per-packet check; receipt is confirmed later for
					// the whole block.
					abortWithNoReply = bridge.putTxtMessage(fileRequest);
					logger.debug(string.Format("FILE PAGE SENT IN {0} MILLISECONDS", (TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - timestampTXstart)), (TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - timestampTXstart));
					i++;
				}
				else
				{
					logger.error("ERROR READING FILE");
					abortWithNoReply = false;
				}
			}
			if (!bridge.Open || !abortWithNoReply)
			{
				return false;
			}

			// A failed or missing reply to the closing request is only logged and does not stop
			// the session check that follows.
			logger.info("SENDING STREAMING-CLOSING CONFIRMATION..");
			filePayload = new TxtFilePayload();
			fileRequest = bridge.newTxtRequest(SERVER_STATE_CLOSE_STREAMING, filePayload);
			fileResponse = bridge.putTxtRequest<TxtFilePayload>(fileRequest, null);
			if (fileResponse == null || !fileResponse.ResponseSuccess)
			{
				logger.error("RECEIVED MISMATCHED CLOSING CONFIRMATION!");
			}
			else
			{
				abortWithNoReply = true;
				logger.info("CLOSING CONFIRMATION CORRECTLY RECEIVED.");
			}

			// The session check asks which packets of this block arrived. ScopeSuccessResult
			// leaves the range list null, so populateSentBlock marks the whole block sent;
			// otherwise only packets inside the returned ranges are confirmed and the rest go back
			// to setUnsent. A failed reply leaves the sets as they are.
			fileControl = new TxtFileControl();
			fileControl.TransferScope = 2;
			fileRequest = bridge.newTxtRequest(SERVER_STATE_READY, fileControl);
			fileResponse = bridge.putTxtRequest<TxtFileControl>(fileRequest, typeof(TxtFileControl));

			if (fileResponse != null && fileResponse.ResponseSuccess)
			{

				fileControl = fileResponse.getContent<TxtFileControl>();
				IList<Range> setRangesSuccess = null;
				if (fileControl.ScopeSuccessResult)
				{
					logger.debug("CONFIRM ALL PACKET RECEIVED IN SESSION");
				}
				else
				{
					setRangesSuccess = fileControl.ListSuccessPackets == null ? new List<Range>(0) : fileControl.ListSuccessPackets;
					logger.debug(string.Format("CONFIRM NOT ALL PACKET RECEIVED IN SESSION. {0} PACKET SUCCESS", setRangesSuccess.Count), setRangesSuccess.Count);
				}

				populateSentBlock(setUnsent, setSent, setBlock, setRangesSuccess);
			}

			return abortWithNoReply;
		}

		/// <summary>
		/// Adds 0 through totalPackets - 1; zero or a negative count adds nothing.
		/// </summary>
		private void populateStartingBlocks(ISet<int?> output, int totalPackets)
		{
			for (int i = 0; i < totalPackets; i++)
			{
				output.Add(i);
			}
		}

		/// <summary>
		/// Moves the lowest blockSize indices of setUnsent into a cleared setBlock, e.g. blockSize
		/// 3 and setUnsent {2,4,5,9} give block {2,4,5} and leave {9}. Removal waits for a second
		/// pass because a SortedSet throws if it is changed while being enumerated.
		/// </summary>
		private void populateUnsentBlock(ISet<int?> setUnsent, ISet<int?> setBlock)
		{
			setBlock.Clear();
			if (setUnsent == null || setUnsent.Count == 0)
			{
				return;
			}

			int readblocks = blockSize;
			IEnumerator<int?> itUnsent = setUnsent.GetEnumerator();
			List<int?> removeList = new List<int?>(readblocks);
			while (readblocks > 0 && itUnsent.MoveNext())
			{
				setBlock.Add(itUnsent.Current);
				removeList.Add(itUnsent.Current);
				readblocks--;
			}

			foreach (int? indexRemove in removeList)
			{
				setUnsent.Remove(indexRemove);
			}
		}

		/// <summary>
		/// For each non-null range passing ValidRange, moves every index from Start to End
		/// inclusive out of setUnsent into setSent; indices not in setUnsent, such as out-of-file
		/// values, are ignored.
		/// </summary>
		private void populateResumedSentBlock(ISet<int?> setUnsent, ISet<int?> setSent, IList<Range> listRanges)
		{
			if (listRanges != null && listRanges.Count > 0)
			{
				Range range = null;
				IEnumerator<Range> itRanges = listRanges.GetEnumerator();
				while (itRanges.MoveNext())
				{
					range = itRanges.Current;
					if (range != null && range.ValidRange)
					{
						for (int i = range.Start.Value; i <= range.End; i++)
						{
							int? packet = i;
							if (setUnsent.Contains(packet))
							{
								setUnsent.Remove(packet);
								setSent.Add(packet);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A null listRanges counts the whole block as received. Otherwise covered indices move
		/// from setBlock to setSent and what stays in setBlock goes back to setUnsent, e.g. block
		/// {10..19} with ranges [10-14] and [17-19] confirms eight packets and returns 15 and 16.
		/// </summary>
		private void populateSentBlock(ISet<int?> setUnsent, ISet<int?> setSent, ISet<int?> setBlock, IList<Range> listRanges)
		{
			if (listRanges == null)
			{
				foreach (int? packet in setBlock)
				{
					setSent.Add(packet);
				}
			}
			else
			{
				Range range = null;
				IEnumerator<Range> itRanges = listRanges.GetEnumerator();
				while (itRanges.MoveNext())
				{
					range = itRanges.Current;
					if (range != null && range.ValidRange)
					{
						for (int i = range.Start.Value; i <= range.End; i++)
						{
							int? packet = i;
							if (setBlock.Contains(packet))
							{
								setBlock.Remove(packet);
								setSent.Add(packet);
							}
						}
					}
				}
				foreach (int? packet in setBlock)
				{
					setUnsent.Add(packet);
				}
			}
		}


		/// <summary>
		/// Receives one file and returns it once a store request succeeds; returns null after
		/// BLOCK_SIZE missing or unrecognised messages, when the bridge closes, or when a streaming
		/// session fails. Good messages never reset the countdown, so it limits bad messages over
		/// the whole transfer.
		/// </summary>
		public virtual TorneLor.io.AFile takeFile()
		{

			TorneLor.io.AFile output = null;

			bool serverReady = false;

			int countReplies = BLOCK_SIZE;

			TxtHeader inputRequest = null;
			TxtFileControl message = null;
			TxtFilePayload messagePacket = null;
			TxtFileControl messageCurrent = null;

			// Moves INIT to READY on an init request, READY to STREAMING while takeStreaming runs,
			// then CLOSE_STREAMING, and back to READY after a session check.
			int serverState = SERVER_STATE_INIT;

			// setReceived holds every packet index stored for this file, setSessionReceived only
			// those from the last streaming session.
			TempFile messageFile = new TempFile(this.logger);

			ISet<int?> setReceived = new SortedSet<int?>();
			ISet<int?> setSessionReceived = new SortedSet<int?>();

			// Packets the sender put in the current block, from the first payload's SequenceSize;
			// -1 until a session starts.
			int? serverSentPackets = new int?(-1);

			while (countReplies > 0 && !serverReady && bridge.Open)
			{

				inputRequest = bridge.takeTxtRequest<TxtMessage>(null);

				if (inputRequest == null)
				{
					countReplies--;
					logger.error(string.Format("UNRECEIVED MESSAGE FOUND, REMAINING COUNTDOWN #{0}..", countReplies), countReplies);
				}
				else if (!bridge.Open)
				{
					logger.error("FORCEFULLY CLOSING DUE CHANNEL ALREADY CLOSED!");
				}
				else if (inputRequest.hasOperationID(412) && ((serverState == SERVER_STATE_INIT) || (serverState == SERVER_STATE_READY) || (serverState == SERVER_STATE_CLOSE_STREAMING)))
				{
					// Control messages are accepted in every state but STREAMING, which is only
					// set while takeStreaming runs inside one iteration.
					message = inputRequest.getContent<TxtFileControl>();

					if (message.ScopeInitRequest)
					{
						// A repeated init drops the progress held in memory; resumeFile can still
						// recover stored packets from the temporary file.
						if (serverState != SERVER_STATE_INIT)
						{
							logger.debug("RESTARTING TAKE FILE CAUSE NEW INIT MESSAGE RECEIVED");
							serverState = SERVER_STATE_INIT;
							setReceived.Clear();
							setSessionReceived.Clear();
						}

						// Name and hash are passed to FileSystem to get the temporary and final
						// files, so a value with a slash or backslash, or equal to . or .., is
						// refused with code 16; null passes here.
						if (!isPlainName(message.Name) || !isPlainName(message.Hash))
						{
							logger.error("RECEIVING INIT REQUEST WITH INVALID FILE NAME OR HASH");
							bridge.replyTxtRequest(16, inputRequest);
							continue;
						}

						// storeFile compares store requests against this message, and
						// takeStreaming saves payloads under its hash.
						messageCurrent = message;

						initTransfer(inputRequest, message, setReceived, messageFile, logger);

						logger.debug("INIT TRANSFER COMPLETE");

						serverState = SERVER_STATE_READY;
						continue;
					}

					// A session check outside CLOSE_STREAMING is refused with code 16 and the
					// state is kept.
					if (message.ScopeSessionCheckRequest)
					{
						if (serverState != SERVER_STATE_CLOSE_STREAMING)
						{
							logger.error("RECEIVING SESSION CHECK REQUEST WITHOUT A STREAMING SESSION");
							bridge.replyTxtRequest(16, inputRequest);
							continue;
						}

						checkTransferSession(inputRequest, message, setSessionReceived, serverSentPackets, logger);

						serverState = SERVER_STATE_READY;
						continue;
					}

					if (message.ScopeStoreRequest)
					{
						// A failed store has already replied 16 inside storeFile and keeps the
						// loop waiting for further messages without lowering the countdown.
						output = storeFile(inputRequest, message, messageCurrent, messageFile, logger);
						if (output == null)
						{
							continue;
						}
						else
						{
							serverReady = true;
						}
						continue;
					}

					// A control message matching none of these scopes gets no reply and does not
					// lower the countdown.
					if (message.ScopeInitServerRequest)
					{
						logger.debug("RECEIVING INIT SERVER REQUEST BUT SERVER IS ALREADY READY TO RECEIVE!");
						bridge.replyTxtRequest(8, inputRequest);
						continue;
					}
				}
				else if (inputRequest.hasOperationID(413) && inputRequest.ResponseStreaming && serverState == SERVER_STATE_READY)
				{

					// Only the first payload of a session is read here; takeStreaming reads the
					// rest and the closing request. Payloads arriving in any state but READY count
					// as unknown.
					serverState = SERVER_STATE_STREAMING;
					messagePacket = inputRequest.getContent<TxtFilePayload>();
					serverSentPackets = messagePacket.SequenceSize;
					setSessionReceived.Clear();

					// A failed session ends takeFile with null; otherwise the session check is
					// expected next.
					if (!takeStreaming(messageCurrent.Hash, messagePacket, setReceived, setSessionReceived, messageFile, logger))
					{
						logger.error("ERROR STREAMING SESSION. TERMINATE RECEIVING");
						serverReady = true;
					}
					serverState = SERVER_STATE_CLOSE_STREAMING;
				}
				else
				{
					countReplies--;
					logger.error(string.Format("RECEIVED UNKNOWN MESSAGE, REMAINING COUNTDOWN #{0}..", countReplies), countReplies);
				}
			}

			return output;
		}

		/// <summary>
		/// Loads packets stored earlier for this hash into setReceived and answers with code 8,
		/// writing TransferScope 13 with ListSuccessPackets when resumed packets exist, 11
		/// otherwise. takeFile ignores the returned reply result.
		/// </summary>
		private bool initTransfer(TxtHeader request, TxtFileControl message, ISet<int?> setReceived, TempFile messageFile, Logger logger)
		{
			int result = 11;

			if (resumeFile(request, message, setReceived, messageFile, logger))
			{
				// e.g. stored packets {0,1,2,5} become ranges [0-2] and [5-5], so the sender skips
				// those four.
				IList<Range> replyreceived = toRange(setReceived);
				if (replyreceived != null && replyreceived.Count > 0)
				{
					result = 13;
					message.ListSuccessPackets = (List<Range>)replyreceived;
				}
			}

			message.TransferScope = result;
			return bridge.replyTxtRequest(8, request);
		}

		/// <summary>
		/// Collects one session's payloads, starting with the one takeFile already read, until a
		/// closing request is replied to successfully, the bridge closes, or more than BLOCK_SIZE
		/// missing or unmatched messages arrive. Payloads stay in memory keyed by Progressive and
		/// are saved together at the end. Returns false only when the duplicate countdown runs out,
		/// in which case nothing is saved.
		/// </summary>
		private bool takeStreaming(string hash, TxtFilePayload payload, ISet<int?> setReceived, ISet<int?> setSessionReceived, TempFile messageFile, Logger logger)
		{

			IDictionary<int?, TxtFilePayload> setPayloads = new SortedDictionary<int?, TxtFilePayload>();
			ISet<int?> setReply = new HashSet<int?>();

			bool store = true;
			bool abortWithNoReply = false;

			int countReplies = BLOCK_SIZE;
			// Each Progressive already in this session or already stored lowers countDisordered
			// after logging it; the sixth duplicate takes it from 0 to -1 and aborts.
			int countDisordered = 5;

			TxtHeader @input = null;

			if (setReceived.Contains(payload.Progressive))
			{
				logger.error("RECOGNIZED ALREADY EXISTING PROGRESSIVE IN FIRST FILE.");
			}
			else
			{
				setPayloads[payload.Progressive] = payload;
			}

			while (countReplies >= 0 && !abortWithNoReply && bridge.Open)
			{

				input = bridge.takeTxtMessage<TxtFilePayload>(typeof(TxtFilePayload));
				// A closing request ends the session only when the reply to it succeeds; if
				// replying fails, reading continues.
				if (input != null && input.ResponseClosing)
				{
					// STREAMING ENDS = CLOSE
					if (!bridge.replyTxtRequest(8, input))
					{
						logger.error("ERRORS REPLYING INSTALLATION STREAMING-CLOSING");
					}
					else
					{
						logger.info("SUCCESSFULLY REPLIED INSTALLATION STREAMING-CLOSING.");
						abortWithNoReply = true;
					}
				}
				else if (input != null && input.ResponseStreaming)
				{
					payload = input.getContent<TxtFilePayload>();
					logger.debug(string.Format("STREAMING FILE {0}/{1} RECEIVED.", payload.SequenceProgressive, payload.SequenceSize), payload.SequenceProgressive, payload.SequenceSize);

					if (setPayloads.ContainsKey(payload.Progressive))
					{
						logger.error(string.Format("RECOGNIZED ALREADY EXISTING PROGRESSIVE IN THIS SESSION. SAME COUNTDOWN {0}!", countDisordered), countDisordered--);
						if (countDisordered < 0)
						{
							logger.error("ABORT STREAMING DUE MAX-SAME-COUNTDOWN RECOGNIZED!");
							abortWithNoReply = true;
							store = false;
						}
					}
					else if (setReceived.Contains(payload.Progressive))
					{
						logger.error(string.Format("RECOGNIZED ALREADY EXISTING PROGRESSIVE IN FILE. SAME COUNTDOWN {0}!", countDisordered), countDisordered--);
						if (countDisordered < 0)
						{
							logger.error("ABORT STREAMING DUE MAX-SAME-COUNTDOWN RECOGNIZED!");
							abortWithNoReply = true;
							store = false;
						}
					}
					else
					{
						setPayloads[payload.Progressive] = payload;
					}
				}
				else if (countReplies >= 0)
				{
					// A null or non-streaming message lowers countReplies; the loop ends once it
					// drops below zero, with store still true, so payloads collected so far are
					// saved.
					countReplies--;
					logger.error(input == null ? string.Format("UNRECEIVED STREAMING MESSAGE FOUND, REMAINING COUNTDOWN #{0}..", countReplies) : string.Format("MISMATCHED STREAMING MESSAGE FOUND, REMAINING COUNTDOWN #{0}..", countReplies), countReplies);
				}
				else
				{
					logger.error("FORCEFULLY EXIT DUE MAX MISMATCHED STREAMING COUNTDOWN RAISED!");
					abortWithNoReply = true;
					store = false;
				}
			}

			// Indices are recorded only after a successful save, so a failed save leaves them to
			// be reported missing by the session check.
			if (store && messageFile.saveReceivedPayloads(hash, setPayloads))
			{
				foreach (int? indexPayload in setPayloads.Keys)
				{
					setReceived.Add(indexPayload);
					setSessionReceived.Add(indexPayload);
				}
			}

			setReply.Clear();
			setPayloads.Clear();
			return store;
		}

		/// <summary>
		/// Answers the session check with code 8, writing TransferScope 11 when the session
		/// received as many packets as the block announced, or 13 with the received ranges when the
		/// counts differ, e.g. block 20..29 with 24 and 25 lost gives [20-23] and [26-29], and the
		/// sender resends 24 and 25.
		/// </summary>
		private bool checkTransferSession(TxtHeader request, TxtFileControl message, ISet<int?> setSessionReceived, int? sessionPackets, Logger logger)
		{
			int result = 11;
			if (setSessionReceived.Count != sessionPackets)
			{
				IList<Range> successful = toRange(setSessionReceived);
				if (successful != null && successful.Count > 0)
				{
					result = 13;
					message.ListSuccessPackets = (List<Range>)successful;
				}
			}

			message.TransferScope = result;
			return bridge.replyTxtRequest(8, request);
		}

		/// <summary>
		/// Rebuilds the final file from the temporary file of message.Hash, replying 8 when the
		/// result is complete and hash compliant and 16 otherwise, including when message differs
		/// from currentFile in a field compared by areMessageEquals. The outcome is recorded with
		/// saveTempFileComplete, and the file is returned only on success.
		/// </summary>
		private TorneLor.io.AFile storeFile(TxtHeader request, TxtFileControl message, TxtFileControl currentFile, TempFile messageFile, Logger logger)
		{

			TorneLor.io.AFile output = null;
			bool storeCheck = false;

			OutputFile binaryFile = null;
			int responseCode;
			if (areMessageEquals(currentFile, message))
			{
				TorneLor.io.AFile temporaryFile = FileSystem.getIFileTransferIFileTemp(message.Hash, 0);
				if (temporaryFile != null)
				{
					string name = message.Name;

					TorneLor.io.AFile finalFile = FileSystem.getIFileTransferIFileComplete(message.Hash, name);
					TorneLor.util.FileSystemUtility.createDirectories(finalFile.AbsolutePath);

					if (finalFile != null)
					{
						logger.debug(string.Format("FILE \"{0}\" ALREADY EXIST.", finalFile), finalFile);
						finalFile.delete();
						logger.debug(finalFile.Path, "DELETE FILE.");

					}

					long timestampTx = 0;
					FileIOInputStream<TxtHeader, TxtMessage> inputTemp = null;
					try
					{
						timestampTx = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();
						inputTemp = new FileIOInputStream<TxtHeader, TxtMessage>(temporaryFile, typeof(TxtHeader));
						binaryFile = new OutputFile(finalFile, message.PacketSize.Value, message.TotalPackets.Value, message.Hash);

						// Each stored record goes to OutputFile.write in stored order;
						// FileComplete and HashCompliant are read only after process() runs.
						TxtHeader messageTemporary = inputTemp.read();
						while (messageTemporary != null)
						{
							binaryFile.write(messageTemporary);
							messageTemporary = inputTemp.read();
						}
						timestampTx = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - timestampTx;
						logger.debug(string.Format("FILE STORED IN {0} MILLIS", timestampTx), timestampTx);
					}
					catch (Exception e)
					{
						logger.exception(e);
						logger.error("ERROR STORING FILE DUE PREVIOUS EXCEPTION");
					}
					finally
					{
						// Separate try blocks let the output close even if closing the input
						// throws.
						try
						{
							if (inputTemp != null)
							{
								inputTemp.close();
							}
						}
						catch (System.IO.IOException e)
						{
							logger.exception(e);
							logger.error("ERROR CLOSING INPUT STREAM DUE PREVIOUS EXCEPTION");
						}
						try
						{
							if (binaryFile != null)
							{
								binaryFile.close();
							}
						}
						catch (System.IO.IOException e)
						{
							logger.exception(e);
							logger.error("ERROR CLOSING OUTPUT FILE DUE PREVIOUS EXCEPTION");
						}
					}

					timestampTx = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();
					// binaryFile is null only when opening the input stream or building OutputFile
					// threw.
					binaryFile?.process();
					timestampTx = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - timestampTx;
					logger.debug(string.Format("FILE PROCESSED IN {0} MILLIS", timestampTx), timestampTx);
					// check if all data in temp file has a pattern in order
					if (binaryFile != null && binaryFile.FileComplete)
					{
						// check if scheme is correct
						if (binaryFile.HashCompliant)
						{
							storeCheck = true;
						}
						else
						{
							logger.error(string.Format("CHECKSUM ERROR!!! OUTPUT FILE HASH NOT CORRISPONDING: SENDED {0}, FILE {1}", message.Hash, binaryFile.FileHash), message.Hash, binaryFile.FileHash);
						}
					}
					else
					{
						logger.error("TRANSFER ERROR!!! OUTPUT FILE NOT COMPLETE");
					}
				}
				else
				{
					logger.error(string.Format("TEMPORARY FILE \"{0}\" NOT EXIST", message.Hash), message.Hash);
				}
			}
			else
			{
				logger.error("REQUESTED MESSAGE AND CURRENT TRANSFER ARE DIFFERENT");
			}

			responseCode = 16;
			if (storeCheck)
			{
				responseCode = 8;
			}

			// The reply goes out before the temporary file is marked and before the final file is
			// taken from OutputFile.
			bridge.replyTxtRequest(responseCode, request);

			messageFile.saveTempFileComplete(message.Hash, storeCheck);
			if (storeCheck)
			{
				output = binaryFile.getFile(message.Mode);
			}

			return output;
		}

		/// <summary>
		/// Fills output with packet indices already stored for message.Hash and returns true when
		/// output is non-empty. The temporary file is reused only when its first record is a
		/// hasOperationID(412) message matching message in all five compared fields; a missing file
		/// or any mismatch starts a new one with messageHeader, and nothing is recovered. A null or
		/// empty hash returns false before any file is opened.
		/// </summary>
		private bool resumeFile(TxtHeader messageHeader, TxtFileControl message, ISet<int?> output, TempFile messageFile, Logger logger)
		{

			bool recovered = false;

			string hash = message.Hash;
			string name = message.Name;

			if (hash == null || hash.Length == 0)
			{
				logger.error("UNABLE TO SEARCH FOR TEMP FILE DUE HASH IS UNKNOWN!");
				return recovered;
			}

			TorneLor.io.AFile fileTemp = FileSystem.getIFileTransferIFileTemp(hash, 0);
			FileIO fileIO = FileSystem.Instance.get(fileTemp);
			bool updated = fileIO.exists();

			if (!updated)
			{
				logger.debug(string.Format("SKIPPING RESUMING DUE FILE \"{0}\" NOT FOUND.", fileTemp), fileTemp);
				messageFile.storeNewTempFile(messageHeader, hash, fileIO);
			}
			else
			{

				logger.debug(string.Format("RESUMING FROM FILE \"{0}\"..", fileTemp), fileTemp);

				IList<TxtHeader> tempList = fileIO.takeln<TxtHeader, TxtMessage>(1, typeof(TxtHeader));

				TxtFileControl tempMessage = null;
				bool tempMismatching = true;
				if ((tempList != null) && tempList.Count == 1)
				{
					TxtHeader temp = tempList[0];
					if (temp != null && temp.hasOperationID(412))
					{
						tempMessage = temp.getContent<TxtFileControl>();
						if (areMessageEquals(message, tempMessage))
						{
							tempMismatching = false;
						}
					}
				}

				if (tempMismatching)
				{
					logger.error(string.Format("FILE TEMP MISMATCH FROM NEW FILE DUE  ({0}, {1}) != ({2}, {3}) ", hash, name, (tempMessage != null) ? tempMessage.Hash : null, (tempMessage != null) ? tempMessage.Name : null), hash, name, (tempMessage != null) ? tempMessage.Hash : null, (tempMessage != null) ? tempMessage.Name : null);
					messageFile.storeNewTempFile(messageHeader, hash, fileIO);
					updated = false;
				}
			}

			if (updated)
			{
				TxtFilePayloadTempConverter converterTemp = new TxtFilePayloadTempConverter();
				// TxtFilePayloadTempConverter turns stored records into the packet indices added
				// to output.
				IList<int?> filePackets = fileIO.takeln<int?, int>(-1, converterTemp);
				if (filePackets != null && filePackets.Count > 0)
				{
					foreach (int? indexPackets in filePackets)
					{
						output.Add(indexPackets);
					}
					logger.debug(string.Format("RECOVERED {0} PAYLOADS HAVING PROGRESSIVE \"{1}\"", output.Count, output), output.Count, output);
				}
			}

			fileIO.dispose();

			// Counted from output, so indices already in it before the call also count.
			recovered = output.Count > 0;

			return recovered;
		}

		/// <summary>
		/// Folds indices into inclusive ranges, joining a value to the current range when it is at
		/// most one above End, e.g. {1,2,3,7,8} gives [1-3] and [7-8]. It relies on the ascending
		/// order of the SortedSets its callers pass; null entries are skipped, and a null or empty
		/// collection returns null, not an empty list.
		/// </summary>
		private IList<Range> toRange(ICollection<int?> list)
		{
			IList<Range> output = null;
			if (list != null && list.Count > 0)
			{
				output = new List<Range>();

				int? value;
				Range range = null;
				IEnumerator<int?> iterator = list.GetEnumerator();
				while (iterator.MoveNext())
				{
					value = iterator.Current;
					if (value != null)
					{
						if (range != null)
						{
							if (!(value - range.End > 1))
							{
								range.End = value;
								continue;
							}
						}
						range = new Range();
						range.Start = value;
						output.Add(range);
						// A lone value gives a range with Start equal to End.
						range.End = value;
					}
				}
			}
			return output;
		}

		/// <summary>
		/// Accepts null and any string with no slash or backslash that is not . or ..; other
		/// characters are not checked.
		/// </summary>
		private static bool isPlainName(string value)
		{
			return value == null || (value.IndexOf('/') < 0 && value.IndexOf('\\') < 0 && value != "." && value != "..");
		}

		/// <summary>
		/// Compares hash, name, mode, packet size and total packets through CompareUtility;
		/// TransferScope and ListSuccessPackets are ignored, so the same file description matches
		/// at any stage.
		/// </summary>
		private bool areMessageEquals(TxtFileControl first, TxtFileControl second)
		{
			return TorneLor.utility.CompareUtility.areEquals(first.Hash, second.Hash) && TorneLor.utility.CompareUtility.areEquals(first.Name, second.Name) && TorneLor.utility.CompareUtility.areEquals(first.Mode, second.Mode) && TorneLor.utility.CompareUtility.areEquals(first.PacketSize, second.PacketSize) && TorneLor.utility.CompareUtility.areEquals(first.TotalPackets, second.TotalPackets);
		}
	}

}
