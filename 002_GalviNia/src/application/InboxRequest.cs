/*
 * Stores a user request as a text file in the inbox and reads such files back. put writes two
 * lines, the activity and then the user request, to a file named from the device ID, start time
 * and activity scope. take reads a file, requires those two leading lines and picks the binary
 * message list, or the SMS list if the binary list is empty. It then replays attempt and activity
 * lines to drop requests already done. hasOnlyFutureRequests looks at what remains after take.
 */
namespace GalviNia.application
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using DateUtility = TorneLor.utility.DateUtility;
	using MonitorUtility = TorneLor.utility.MonitorUtility;
	using DateTimeHelperClass = TorneLor.utility.DateTimeHelperClass;
	using AFile = TorneLor.io.AFile;

	using FileIO = GalviNia.io.FileIO;
	using FileSystem = GalviNia.io.FileSystem;
	using BinHeader = GalviNia.message.bin.BinHeader;
	using BinMeasureKey = GalviNia.message.bin.BinMeasureKey;
	using BinTrackMeasure = GalviNia.message.bin.BinTrackMeasure;
	using TxtActivity = GalviNia.message.txt.TxtActivity;
	using TxtActivityAttempt = GalviNia.message.txt.TxtActivityAttempt;
	using TxtActivityUserRequest = GalviNia.message.txt.TxtActivityUserRequest;
	using TxtHeader = GalviNia.message.txt.TxtHeader;
	using TxtMessage = GalviNia.message.txt.TxtMessage;
	using Logger = GalviNia.logger.Logger;
	using ServiceContext = GalviNia.service.ServiceContext;

	public class InboxRequest
	{

		/// <summary>
		/// Applies the service defaults once, before the first use of this class.
		/// </summary>
		static InboxRequest()
		{
			ServiceContext.applyDefault();
		}

		private TxtActivity activity;
		/// <summary>
		/// Device ID used in the file name; it is -1 when the activity has none.
		/// </summary>
		private int? deviceID;
		private IList listRequests;
		private TxtActivityUserRequest request;
		private bool sms;
		private FileIO source;

		public virtual bool Sms
		{
			get
			{
				return sms;
			}
		}

		public virtual IList ListRequests
		{
			get
			{
				return listRequests;
			}
		}

		public virtual FileIO Source
		{
			get
			{
				return source;
			}
		}

		public virtual TxtActivity Activity
		{
			get
			{
				return activity;
			}
		}

		public virtual TxtActivityUserRequest Request
		{
			get
			{
				return request;
			}
		}

		/// <summary>
		/// Only the first pending request decides the result, since every path through the loop
		/// breaks on its first pass. The method returns true only when that request has operation
		/// 104 and its key begins or ends after now. For example, a key with no begin and an end
		/// tomorrow gives true, while one that ended an hour ago gives false. An empty or missing
		/// list gives false.
		/// </summary>
		public virtual bool hasOnlyFutureRequests(Logger logger)
		{
			if (listRequests == null || listRequests.Count == 0)
			{
				return false;
			}

			bool result = true;
			foreach (BinHeader mr in listRequests)
			{
				if (mr.hasOperationID(104))
				{
					BinMeasureKey mk = mr.getContent<BinTrackMeasure>().Key;
					DateTime now = DateTime.Now;
					if (mk.BeginDateTime != null)
					{
						if (mk.BeginDateTime.Value.CompareTo(now) > 0)
						{
							logger.error(string.Format("RECOGNIZED FUTURE BIN-MEASURE-KEY DUE BEGIN-DATETIME {0}", mk.BeginDateTime) + string.Format(" MORE THAN NOW {0}", now), mk.BeginDateTime, now);
							break;
						}
					}
					if (mk.EndDateTime != null)
					{
						if (mk.EndDateTime.Value.CompareTo(now) > 0)
						{
							logger.error(string.Format("RECOGNIZED FUTURE BIN-MEASURE-KEY DUE BEGIN-DATETIME {0}", mk.BeginDateTime) + string.Format(" MORE THAN NOW {0}", now), mk.BeginDateTime, now);
							break;
						}
					}
					result = false;
					break;
				}
				result = false;
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns true only when both lines were written. The file is disposed on every path after
		/// the attempt. Any exception, including a missing ActivityScope value, is logged and gives
		/// false.
		/// </summary>
		public virtual bool put(TxtActivity activity, TxtActivityUserRequest request, Logger logger, string @operator)
		{
			if (activity == null || request == null)
			{
				logger.error("UNABLE TO STORE USER-REQUEST DUE ACTIVITY OR USER-REQUEST ARE NULL");
				return false;
			}
			this.activity = activity;
			this.request = request;
			this.deviceID = this.activity.DeviceID != null ? this.activity.DeviceID ?? default(int) : - 1;
			var result = false;
			try
			{
				activity.ActivityDateTimeStart = DateUtility.getNow();

				AFile output = FileSystem.getInboxTxtActivity(deviceID.Value, activity.ActivityDateTimeStart.Value, this.activity.ActivityScope.Value);
				this.source = FileSystem.Instance.get(output);
				// The file name is built from the start time, so while a file of that name exists the
				// code waits until just past the next whole second and retries. For example, at
				// 12345 ms into the epoch it sleeps 1001 - 345 = 656 ms.
				while (this.source.exists())
				{
					logger.error("OUTPUT FILE \"{0}\" ALREADY EXIST!", output);
					this.source.dispose();
					MonitorUtility.sleeping(1001 - DateTimeHelperClass.CurrentUnixTimeMillis() % 1000);
					activity.ActivityDateTimeStart = DateUtility.getNow();
					output = FileSystem.getInboxTxtActivity(deviceID.Value, activity.ActivityDateTimeStart.Value, this.activity.ActivityScope.Value);
					this.source = FileSystem.Instance.get(output);
				}

				var activityLn = new TxtHeader()
				{
					Message = this.activity

				};
				if (source.putln<TxtHeader, TxtMessage>(activityLn))
				{
					var requestLn = new TxtHeader()
					{
						Message = this.request
					};
					if (source.putln<TxtHeader, TxtMessage>(requestLn))
					{
						result = true;
						if (@operator != null)
						{
							logger.info("USER-REQUEST BY OPERATOR \"{0}\" BY ELRAREX-ASSISTANT CORRECTLY " + "STORED ON INBOX DIRECTORY", @operator);
						}
						else
						{
							logger.info("USER-REQUEST BY USERNAME \"{0}\" CORRECTLY STORED ON INBOX DIRECTORY", activity.Username);
						}
					}
				}
			}
			catch (Exception e)
			{
				logger.exception(e);
				logger.error("ERRORS STORING USER-REQUEST ON \"{0}\"..", source);
				result = false;
			}
			if (source != null)
			{
				source.dispose();
			}
			if (!result)
			{
				logger.error("UNABLE TO STORE USER-REQUEST DUE PREVIOUS ERRORS");
			}
			return result;
		}

		public virtual bool take(FileIO source, Logger logger)
		{
			this.source = source;
			var result = false;
			try
			{
				IList<TxtHeader> mmLns;
				IList<TxtHeader> l = mmLns = this.source.takeln<TxtHeader, TxtMessage>(-1, typeof(TxtHeader));
				// A null line list falls to the else branch, where indexing throws and the catch
				// returns false.
				if (mmLns != null && mmLns.Count < 2)
				{
					logger.error("ERRORS PARSING FILE \"{0}\" DUE TOO-FEW-ROWS", this.source);
				}
				else
				{
					var activityLn = l[0];

					var requestLn = l[1];

					activity = activityLn.getContent<TxtActivity>();
					request = requestLn.getContent<TxtActivityUserRequest>();
					if (activity == null || request == null)
					{
						logger.error("ERRORS PARSING FILE \"{0}\" DUE MISMATCHING ACTIVITY OR USER-REQUEST", activity, request);
						// When the first line is an attempt rather than an activity, the file is
						// deleted and the delete result is logged.
						if (activityLn.getContent<TxtActivityAttempt>() != null)
						{
							logger.info(this.source.delete(), "DELETE MISMATCHED FILE CAUSED BY ATTEMPT AT FIRST ROW  \"{0}\"  ", this.source);
						}
					}
					else
					{
						logger.info("BORN TO SERVE SIR. \"{0}\" USER-REQUESTS!", activity.Username);
						this.sms = false;
						listRequests = request.ListBinMessages;
						if (listRequests == null || listRequests.Count == 0)
						{
							this.sms = true;
							listRequests = request.ListSmsMessages;
						}
						if (listRequests == null || listRequests.Count == 0)
						{
							logger.error("ERRORS PARSING FILE \"{0}\" DUE TOO-FEW-LIST-REQUESTS", this.source);
						}
						else
						{
							// Replays from the first line onward until the list is empty. Each
							// successful attempt line (404) removes the oldest pending request,
							// and a successful activity line (400) clears them all. For example,
							// three requests followed by two successful attempt lines leave one.
							IEnumerator<TxtHeader> e = l.GetEnumerator();
							while (e.MoveNext() && listRequests.Count > 0)
							{
								var ln = e.Current;
								if (ln.hasOperationID(404))
								{
									if (ln.getContent<TxtActivityAttempt>().StatusSuccess)
									{
										listRequests.RemoveAt(0);
									}
								}
								else if (ln.hasOperationID(400))
								{
									if (ln.getContent<TxtActivity>().StatusSuccess)
									{
										listRequests.Clear();
									}
								}
							}
							result = true;
						}
					}
				}
			}
			catch (Exception e)
			{
				logger.exception(e);
				logger.error("ERRORS PARSING FILE \"{0}\" DUE PREVIOUS ERRORS", this.source);
				result = false;
			}
			return result;
		}
	}
}
