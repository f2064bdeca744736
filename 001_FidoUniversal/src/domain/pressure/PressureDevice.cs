/*
 * Keeps the pressure device's state as virtual auto-properties with no logic of their own, so it
 * stores whatever is assigned. Nullable members stay null until a message or a setting fills them
 * in, which lets a missing value be told apart from zero.
 */
using System;

namespace FidoUniversal.domain.pressure
{
	/// <summary>
	/// State of the connected pressure device as its birth, configuration and smart monitor
	/// messages report it, plus the modem and server settings written back to it.
	/// </summary>
	public class PressureDevice
	{
		/// <summary>
		/// A plain bool, so a new instance starts as not ready until something sets it.
		/// </summary>
		public virtual bool Ready { get; set; }

		/// <summary>
		/// Identity values are nullable and stay null before the birth message data is applied.
		/// </summary>
		public virtual int? DeviceID { get; set; }
		public virtual int? MacAddress { get; set; }
		public virtual FidoFirmware Firmware { get; set; }
		public virtual bool Golem { get; set; }
		public virtual bool SNode { get; set; }

		public virtual int? DeviceScadaID { get; set; }
		public virtual int? MeasureEverySeconds { get; set; }
		public virtual int? ListenerMode { get; set; }
		public virtual int? ListenerServerPort { get; set; }
		public virtual int? ListenerMirrorPort { get; set; }
		public virtual int? ListenerPowerSafeMode { get; set; }

		/// <summary>
		/// Battery readings, masks and counters are kept as raw ints; no bits or units are
		/// interpreted here.
		/// </summary>
		public virtual int? Battery { get; set; }
		public virtual int? ExternalBattery { get; set; }
		public virtual int? DeviceMask { get; set; }
		public virtual int? BootMask { get; set; }
		public virtual int? RestartCounter { get; set; }
		public virtual int? MonitorStatusMask { get; set; }
		public virtual int? DeviceStatusMask { get; set; }
		public virtual int? ModemStatusMask { get; set; }
		public virtual int? SystemLifeTime { get; set; }
		public virtual int? UnconfirmedEventCounter { get; set; }

		/// <summary>
		/// Device-side timestamps, each null until reported.
		/// </summary>
		public virtual DateTime? DeviceDateTime { get; set; }
		public virtual DateTime? LastEventConfirm { get; set; }
		public virtual DateTime? LastEventFetch { get; set; }
		public virtual DateTime? LastListenerOpen { get; set; }
		public virtual DateTime? LastModbusCommand { get; set; }
		public virtual DateTime? LastModemRestart { get; set; }
		public virtual DateTime? LastScadaContact { get; set; }

		/// <summary>
		/// Listener and socket endpoints for the SCADA and mirror sides, stored as given.
		/// </summary>
		public virtual string ListenerScada { get; set; }
		public virtual string ListenerMirror { get; set; }
		public virtual string SocketScada { get; set; }
		public virtual string SocketMirror { get; set; }

		/// <summary>
		/// The private and public groups mirror each other member for member: APN, username,
		/// password, address, expiration timeout and SIM selector.
		/// </summary>
		public virtual string ServerApn { get; set; }
		public virtual string Username { get; set; }
		public virtual string Password { get; set; }
		public virtual string ServerAddress { get; set; }
		public virtual int? PrivateExpirationTimeout { get; set; }
		public virtual int? PrivateSimSelector { get; set; }

		public virtual string PublicServerApn { get; set; }
		public virtual string PublicUsername { get; set; }
		public virtual string PublicPassword { get; set; }
		public virtual string PublicServerAddress { get; set; }
		public virtual int? PublicExpirationTimeout { get; set; }
		public virtual int? PublicSimSelector { get; set; }

		/// <summary>
		/// Activation and secondary SIM settings, null when not set.
		/// </summary>
		public virtual int? ActivationDynamicModule { get; set; }
		public virtual int? ActivationDynamicDelay { get; set; }
		public virtual int? SecondarySimState { get; set; }
	}
}
