/*
 * Pings one IPv4 target with retries, either synchronously or asynchronously. Instances come from
 * getInstance, whose timeout and retry values are checked by the property setters. The caller sets
 * targetAddress, and for asynchronous use userCallback, before pinging. Ping sends up to retries
 * plus one echoes and returns the round-trip time or timedOut. PingAsync sends one echo; the
 * completion handler passes the result to HandlePingCallback, which resends on transient statuses
 * and reports through userCallback. Cancel sets a flag that both paths check.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Net.NetworkInformation;
using CyviVia.LDClasses;

namespace UddPing
{
	public class IcmpPinger
	{
		#region PUBLIC STATIC GETINSTANCES

		static public IcmpPinger getInstance()
		{
			return new IcmpPinger();
		}

		static public IcmpPinger getInstance(uint timeoutMS, uint retries)
		{
			return new IcmpPinger(timeoutMS, retries);
		}

		#endregion

		#region PROTECTED CONSTRUCTORS

		protected IcmpPinger()
		{
			Init(DEF_TIMEOUTMS, DEF_RETRIES);
		}

		protected IcmpPinger(uint timeoutMS, uint retries)
		{
			Init(timeoutMS, retries);
		}

		private void Init(uint timeoutMS, uint retries)
		{
			this.timeoutMS = timeoutMS;
			this.retries = retries;
			this.targetAddress = null;
			this.userData = null;
		}

		#endregion

		#region DEFINITIONS

		/// <summary>
		/// retries counts extra attempts after the first, so the default of 2 allows up to three
		/// sends.
		/// </summary>
		public const uint DEF_RETRIES = 2	;	// this is used in the actual ping code
		public const uint DEF_TIMEOUTMS = 1500	;
		public const uint MAX_RETRIES = 10	;
		public const uint MAX_TIMEOUTMS = 10000	;

		/// <summary>
		/// All bits set, the largest uint, returned in place of a round-trip time when no reply
		/// succeeds.
		/// </summary>
		public const uint timedOut = 0xFFFFFFFF	; //-1
		#endregion

		#region PROPERTIES

		public UddIcmpPingerDelegate userCallback;

		private Ping _pinger;
		private uint count;

		private uint _timeoutMS;
		/// <summary>
		/// Accepted values run from 1 to 10000 milliseconds; anything else throws and leaves the
		/// old value in place.
		/// </summary>
		public uint timeoutMS {
			get { return _timeoutMS; }
			set {
				if ( value == 0 )
				{
					throw new ArgumentOutOfRangeException("timeout","cannot be zero");
				}
				if ( value > MAX_TIMEOUTMS )
				{
					throw new ArgumentOutOfRangeException("timeout","exceeded limits");
				}
				_timeoutMS = value;
			}
		}

		private uint _retries;
		public uint retries {
			get { return _retries; }
			set {
				if ( value > MAX_RETRIES )
				{
					throw new ArgumentOutOfRangeException("retries","exceeded limits");
				}
				_retries = value;
			}
		}

		private IPUtil.IPv4Address _target;
		public IPUtil.IPv4Address targetAddress {
			get { return _target; }
			set { _target = value; }
		}

		/// <value>Any user class you want associated with pinger</value>
		private object _userData;
		public object userData
		{
			get { return _userData; }
			set { _userData = value; }
		}

		private bool _canceled = false;
		public bool canceled
		{
			get { return _canceled; }
		}

		/// <summary>
		/// Created on first use, so the completion handler is attached only once per Ping object.
		/// </summary>
		protected Ping pinger
		{
			get
			{
				if (null == _pinger)
				{
					_pinger = new Ping();
					_pinger.PingCompleted += new PingCompletedEventHandler(CompletedEventHandler);
				}
				return _pinger;
			}
		}

		#endregion

		/// <exception cref="ArgumentOutOfRangeException">Thrown for out-of-range timeouts and excessive retries.</exception>
		/// <exception cref="InvalidOperationException">Thrown when target address not set.</exception>
		public virtual uint Ping()
		{
			if ( null == targetAddress )
			{
				throw new InvalidOperationException("targetAddress not set");
			}
			uint pingTimeMS = 0;
			string target = targetAddress.ToString();

			_canceled = false;
			count = 0;
			// With retries 2, count takes the values 0, 1 and 2, giving three attempts before
			// timedOut is returned.
			while ((!canceled) && (count <= retries))
			{
				try
				{
					IPStatus status = SendPing(target, out pingTimeMS);

					if (_canceled)
					{
						break;
					}

					// Transient statuses break out of the switch only, so count grows and the loop
					// retries. Any other failure status returns at once.
					switch (status)
					{
						case IPStatus.Success:
							return pingTimeMS;

						case IPStatus.TimedOut:
						case IPStatus.TtlExpired:
						case IPStatus.TtlReassemblyTimeExceeded:
						case IPStatus.SourceQuench:
						case IPStatus.TimeExceeded:
							break;
						default:
							return timedOut;
					}
				}
				catch
				{
					// Any exception stops retrying: the loop exits and timedOut is returned.
					Console.WriteLine("  exception thrown pinging {0}", targetAddress);
					break;
				}
				count++;
			}
			return timedOut;
		}

		/// <exception cref="ArgumentOutOfRangeException">Thrown for out-of-range timeouts and excessive retries.</exception>
		/// <exception cref="InvalidOperationException">Thrown when target address not set.</exception>
		public void PingAsync()
		{
			if ( null == targetAddress )
			{
				throw new InvalidOperationException("targetAddress not set");
			}
			_canceled = false;
			count = 0;
			string target = targetAddress.ToString();
			SendPingAsync(target);
		}

		public void Cancel()
		{
			_canceled = true;
		}

		protected virtual IPStatus SendPing(string theTarget, out uint roundTripTimeMS)
		{
			PingReply pr = pinger.Send(theTarget, (int)timeoutMS);
			roundTripTimeMS = (uint)pr.RoundtripTime;
			return pr.Status;
		}

		protected virtual IPStatus SendPing(IPAddress theTarget, out uint roundTripTimeMS)
		{
			return this.SendPing(theTarget.ToString(), out roundTripTimeMS);
		}

		protected virtual void SendPingAsync(string theTarget)
		{
			// Passing this as the user state lets CompletedEventHandler find the pinger that sent
			// the echo.
			pinger.SendAsync(theTarget, (int)timeoutMS, this);
		}

		protected virtual void SendPingAsync(IPAddress theTarget)
		{
			pinger.SendAsync(theTarget, (int)timeoutMS, this);
		}

		protected void CompletedEventHandler(object sender, PingCompletedEventArgs e)
		{
			// A cancelled echo returns without reaching HandlePingCallback, so userCallback is
			// never called for it.
			if (e.Cancelled || canceled)
			{
				return;
			}
			object userState = e.UserState;
			if (userState.GetType() == typeof(IcmpPinger))
			{
				IcmpPinger pinger = (IcmpPinger)userState;
				if (null == e.Reply)
				{
					pinger.FirePingCompleted(IPStatus.Unknown, IcmpPinger.timedOut);
				}
				else
				{
					pinger.HandlePingCallback(e.Reply.Status, (uint)e.Reply.RoundtripTime);
				}
			}
			Ping s = (Ping)sender;
			if (!ReferenceEquals(s, _pinger))
			{
				s.Dispose();
			}
		}

		protected void HandlePingCallback(IPStatus status, uint roundTripTimeMS)
		{
			switch (status)
			{
				case IPStatus.Success:
                    FirePingCompleted(status, roundTripTimeMS);
					break;

				case IPStatus.TimedOut:
				case IPStatus.TtlExpired:
				case IPStatus.TtlReassemblyTimeExceeded:
				case IPStatus.SourceQuench:
				case IPStatus.TimeExceeded:
					// count grows before the test. With retries 2, the first and second transient
					// failures resend, and the third reports TimedOut with timedOut.
					if (++count <= retries)
					{
						string target = targetAddress.ToString();
						SendPingAsync(target);
					}
					else
					{
						FirePingCompleted(IPStatus.TimedOut, IcmpPinger.timedOut);
					}
					break;
				// Other statuses are only logged; userCallback is not called, so an asynchronous
				// caller gets no result.
				default:
					Console.WriteLine("ping failed with " + status.ToString());
					break;
			}
			return;
		}

		private void FirePingCompleted(IPStatus status, uint roundTripTimeMS)
		{
			if (null != userCallback)
			{
				userCallback(targetAddress, status, roundTripTimeMS);
			}
		}
	}
}
