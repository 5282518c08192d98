/*
 * Connects a VersaProbe device through a supplied factory and turns each VersaProbePacket it
 * raises into a CapturedVersaProbePacket on ReadingReceived. As with the transceiver connector,
 * Open and Close are installed on the DeviceConfiguration. Liveness here has no timeout: IsAlive
 * becomes true as soon as the factory returns a connection and false on Close.
 */
namespace CalvaVo.FieldSoftware.RouteReading
{
	using System;
	using System.Security.Principal;
	using System.Threading;
	using CalvaVo.FieldSoftware.Orion;

	public class VersaProbeConnector : ICommunicationConnector, IDisposable
	{
		private DeviceConfiguration configuration;
		private IVersaProbeCommunications communications;
		/// <summary>
		/// Called on each Open to make a new connection. A null result leaves the device not alive.
		/// </summary>
		private Func<IVersaProbeCommunications> connectComs;
		private IIdentity identity;
		private ISoundPlayer soundPlayer;
		private EventHandler<EventArgs<CapturedPacket>> readingReceived;
		private EventHandler<EventArgs<DeviceConfiguration>> stateChanged;

		public VersaProbeConnector(DeviceConfiguration configuration, Func<IVersaProbeCommunications> connectComs, IIdentity identity, ISoundPlayer soundPlayer)
		{
			this.configuration = configuration;
			this.connectComs = connectComs;
			this.identity = identity;
			this.soundPlayer = soundPlayer;

			configuration.IsBeingUsed = true;

			// Close nulls the connection, so a second Close, or an Open that follows, sees nothing
			// to close.
			configuration.Close = () =>
			{
				if (communications != null)
				{
					communications.PacketReceived -= this.OnPacketReceived;
					communications.SafeDispose();
					communications = null;
					configuration.IsAlive = false;
					this.OnStateChagned();
				}
			};

			configuration.Open = () =>
			{
				try
				{
					// Reopening drops the old connection and waits 2 s before making the new one.
					if (communications != null)
					{
						configuration.Close();
						Thread.Sleep(2000);
					}

					communications = this.connectComs();
					if (communications != null)
					{
						communications.PacketReceived += this.OnPacketReceived;
						configuration.IsAlive = true;
					}
				}
				catch { }

				this.OnStateChagned();
			};

			if (configuration.ShouldConnect)
			{
				configuration.Open();
			}
		}

		~VersaProbeConnector()
		{
			this.Dispose(false);
		}

		#region Properties

		protected bool Disposed { get; private set; }

		#endregion

		#region Event Handlers

		private void OnPacketReceived(object sender, EventArgs<VersaProbePacket> e)
		{
			// The packet is wrapped with the identity and sound player given to the constructor.
			var packet = new CapturedVersaProbePacket(e.Value, this.identity, this.soundPlayer);
			var handler = this.readingReceived;
			if (handler != null)
			{
				handler(this, new EventArgs<CapturedPacket>(packet));
			}
		}

		#endregion

		#region ICommunicationConnector Interface

		public event EventHandler<EventArgs<CapturedPacket>> ReadingReceived
		{
			add { lock (this) { this.readingReceived += value; } }
			remove { lock (this) { this.readingReceived -= value; } }
		}

		public event EventHandler<EventArgs<DeviceConfiguration>> StateChanged
		{
			add { lock (this) { this.stateChanged += value; } }
			remove { lock (this) { this.stateChanged -= value; } }
		}

		#endregion

		#region IDisposable Implementation

		/// <summary>
		/// Detaching Open and Close first means the configuration can no longer reach this
		/// instance. The connection is then unhooked and disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.Disposed)
			{
				if (disposing)
				{
					if (this.configuration != null)
					{
						this.configuration.Open = null;
						this.configuration.Close = null;
						this.configuration = null;
					}

					if (this.communications != null)
					{
						this.communications.PacketReceived -= this.OnPacketReceived;
						this.communications.SafeDispose();
						this.communications = null;
					}
				}

				this.Disposed = true;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Event Handlers

		void OnStateChagned()
		{
			var handler = this.stateChanged;
			if (handler != null)
			{
				handler(this, new EventArgs<DeviceConfiguration>(this.configuration));
			}
		}

		#endregion
	}
}
