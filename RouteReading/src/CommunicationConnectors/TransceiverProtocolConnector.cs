/*
 * Connects a transceiver-style device to the route-reading pipeline. The constructor installs Open
 * and Close delegates on the shared DeviceConfiguration, so callers control the link through the
 * configuration rather than through this class. Open takes an ITransceiverProtocol from the cache,
 * keyed by the technology name, and registers OnPacketReceived as its callback. Each parsed packet
 * is mapped by its runtime type to a CapturedPacket and raised through ReadingReceived. A one-shot
 * timer tracks liveness: every packet pushes it back, and if it fires the device is marked not
 * alive. StateChanged reports each change.
 */
namespace CalvaVo.FieldSoftware.RouteReading.CommunicationConnectors
{
	using System;
	using System.Security.Principal;
	using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	using CalvaVo.FieldSoftware.Collections;
	using CalvaVo.FieldSoftware.Messages;
	using CalvaVo.FieldSoftware.Model;
	using CalvaVo.FieldSoftware.Model.AVL;
	using CalvaVo.FieldSoftware.Orion;
	using CalvaVo.FieldSoftware.RouteReading.CapturedPackets;
	using CalvaVo.FieldSoftware.RouteReading.Model;
	using Threading = System.Threading;


	public class TransceiverProtocolConnector : ICommunicationConnector, IDisposable
	{
		#region Constants

		/// <summary>
		/// Silence window in milliseconds: 35 000 ms, or 35 s, with no packet marks the device not
		/// alive.
		/// </summary>
		private const int disconnectTime = 35 * 1000;

		#endregion

		#region Fields

		/// <summary>
		/// Serialises Open, so two concurrent opens cannot both take and set up a connection.
		/// </summary>
		private readonly object connectionLocker = new object();
		private DeviceConfiguration configuration;
		private Cache<CacheKey, object> cache;
		private IMediator mediator;
		private ITransceiverProtocol communications;
		private ICallback callback;
		private Threading.Timer disconnectedTimer;
		private IDictionary<Type, Func<ParsedTransceiverReceivedPacket, CapturedPacket>> packetTransformers;
		private EventHandler<EventArgs<CapturedPacket>> readingReceived;
		private EventHandler<EventArgs<DeviceConfiguration>> stateChanged;

		#endregion

		#region Constructors

		public TransceiverProtocolConnector(DeviceConfiguration configuration, Cache<CacheKey, object> cache, IMediator mediator, IIdentity identity, ISoundPlayer soundPlayer, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
		{
			this.configuration = configuration;
			this.cache = cache;
			this.mediator = mediator;
			// The factory makes a transformer that returns null, so a packet type not listed below
			// yields null and is dropped in OnPacketReceived.
			this.packetTransformers = new LazyDictionary<Type, Func<ParsedTransceiverReceivedPacket, CapturedPacket>>(key => new Func<ParsedTransceiverReceivedPacket, CapturedPacket>(packet => null));
			// The lambda reads this.communications when it runs, so it uses the connection current
			// at that moment, not the one at construction.
			this.packetTransformers[typeof(MobileMessageReceivedPacket)] = packet => new CapturedMobileMessagePacket(packet, configuration, identity, this.communications, soundPlayer, gasDriveCircles, settings);
			this.packetTransformers[typeof(ExtendedStatusReceivedPacket)] = packet => new CapturedExtendedStatusPacket(packet, soundPlayer, gasDriveCircles, settings);
			this.packetTransformers[typeof(FirmwareVersionReceivedPacket)] = packet => new CapturedFirmwareVersionPacket(packet, soundPlayer, gasDriveCircles, settings);
			// Command acknowledgements are turned into start-flow-rate-study packets.
			this.packetTransformers[typeof(CommandAcknowledgeReceivedPacket)] = packet => new CapturedStartFlowRateStudyPacket(packet, soundPlayer, gasDriveCircles, settings);
			this.packetTransformers[typeof(FlowRateResultsReceivedPacket)] = packet => new CapturedFlowRateResultsPacket(packet, soundPlayer, gasDriveCircles, settings);
			this.packetTransformers[typeof(GPSCoordinatesReceivePacket)] = packet => new CapturedGPSLocationPacket(packet, soundPlayer, gasDriveCircles, settings);
			this.packetTransformers[typeof(MobileConfigurationReceivedPacket)] = packet => new CapturedMobileConfigurationPacket(packet, soundPlayer, gasDriveCircles, settings);
			this.packetTransformers[typeof(IntervalHistoryReceivedPacket)] = packet => new CapturedHistoricalIntervalDataPacket(packet, soundPlayer, gasDriveCircles, settings);
			this.packetTransformers[typeof(DailyHistoryReceivedPacket)] = packet => new CapturedHistoricalDailyDataPacket(packet, soundPlayer, gasDriveCircles, settings);

			configuration.IsBeingUsed = true;

			// Close does nothing when no connection was ever taken. Otherwise it unhooks the
			// callback, disposes the connection and evicts it from the cache, so the next Open
			// gets a fresh one.
			configuration.Close = () =>
			{
				if (communications != null)
				{
					if (callback != null)
					{
						communications.RemoveCallback(callback);
					}

					communications.SafeDispose();
					cache.Remove<ITransceiverProtocol>(configuration.CommunicationTechnology.ToString());
					this.configuration.IsAlive = false;

					this.OnStateChanged();
				}
			};

			configuration.Open = () =>
			{
				// Any failure, including a second SetupChannels failure, is swallowed here.
				// StateChanged still fires, and IsAlive keeps whatever value it had.
				try
				{
					lock (connectionLocker)
					{
						if (communications != null)
						{
							configuration.Close();
							// Waits 2 s after closing before the new connection is fetched.
							Threading.Thread.Sleep(2000);
						}

						this.communications = cache.Get<ITransceiverProtocol>(configuration.CommunicationTechnology.ToString());

						if (configuration.CommunicationTechnology == AmrTechnologyType.OrionMe)
						{
							try
							{
								// OrionMe needs its channels set up before use. One failure is
								// retried after 1 s, and a second failure falls to the outer
								// catch.
								new TransceiverCommunications(this.communications).SetupChannels();
							}
							catch
							{
								Threading.Thread.Sleep(1000);
								new TransceiverCommunications(this.communications).SetupChannels();
							}
						}

						// This assignment both records whether a connection was obtained and
						// decides whether to arm the timer and register the callback.
						if (configuration.IsAlive = (communications != null))
						{
							disconnectedTimer = new Threading.Timer(OnDisconnectTimeout, null, disconnectTime, Threading.Timeout.Infinite);
							callback = this.communications.RegisterCallback(OnPacketReceived);
						}
					}
				}
				catch { }

				this.OnStateChanged();
			};

			// The delegates are always installed, but the connection is made now only when the
			// configuration asks for it.
			if (configuration.ShouldConnect)
			{
				configuration.Open();
			}

			this.mediator.Subscribe<DeviceChanged>(OnDeviceChanged);
		}

		~TransceiverProtocolConnector()
		{
			this.Dispose(false);
		}

		#endregion

		#region Properties

		public bool Disposed { get; private set; }

		#endregion

		#region Event Handlers

		/// <summary>
		/// When a device change arrives and nothing is connected yet, it tries to connect.
		/// </summary>
		void OnDeviceChanged(DeviceChanged msg)
		{
			if(communications == null)
			{
				configuration.Open();
				if (configuration.IsAlive)
				{
					this.OnStateChanged();
				}
			}
		}

		void OnDisconnectTimeout(object state)
		{
			this.configuration.IsAlive = false;
			this.OnStateChanged();
		}

		void OnPacketReceived(ParsedTransceiverReceivedPacket packet)
		{
			// Each packet restarts the one-shot 35 s countdown.
			this.disconnectedTimer.Change(disconnectTime, Threading.Timeout.Infinite);

			if(!configuration.IsAlive)
			{
				configuration.IsAlive = true;
				this.OnStateChanged();
			}

			// The dictionary is keyed by exact runtime type, so a subclass of a registered packet
			// type gets the null default.
			var capturedPacket = packetTransformers[packet.GetType()](packet);
			if (capturedPacket != null)
			{
				var handler = readingReceived;
				if (handler != null)
				{
					handler(this, new EventArgs<CapturedPacket>(capturedPacket));
				}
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

		public void Dispose(bool disposing)
		{
			if (!this.Disposed)
			{
				if (disposing)
				{
					if (disconnectedTimer != null)
					{
						disconnectedTimer.SafeDispose();
						disconnectedTimer = null;
					}

					if (cache != null)
					{
						// This runs before configuration is set to null, because the cache key
						// comes from it.
						cache.Remove<ITransceiverProtocol>(configuration.CommunicationTechnology.ToString());
						cache = null;
					}

					if (configuration != null)
					{
						configuration.Open = null;
						configuration.Close = null;
						configuration = null;
					}

					if (mediator != null)
					{
						mediator.Unsubscribe<DeviceChanged>(OnDeviceChanged);
						mediator = null;
					}

					if (communications != null)
					{
						if (callback != null)
						{
							this.communications.RemoveCallback(callback);
						}

						this.communications.SafeDispose();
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

		/// <summary>
		/// Passes the current configuration. Once disposed this is null.
		/// </summary>
		void OnStateChanged()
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
