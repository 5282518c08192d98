/*
 * Accepts TCP connections on a configured endpoint and runs text commands of the form
 * "name:argument", replying "done" or "error". Connect creates the client list and listener, so it
 * must run before Disconnect. Each accepted connection becomes an ASCIIClient that passes its
 * commands to HandleClientCommand. The only registered command, goto, drops any cached
 * IServiceManager and publishes page changes through the mediator.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading
{
	public class InternalMessageReciever : IModule
	{
		private readonly Cache<CacheKey, object> cache;
		private readonly IMediator mediator;
		private readonly ITextDialogDisplayer textDialogDisplayer;
		private readonly Settings settings;
		private List<ASCIIClient> clients;
		private TcpConnectionListener listener;
		/// <summary>
		/// Maps the text before the colon to its handler, which receives the trimmed text after it.
		/// </summary>
		private IDictionary<string, Action<string>> actionDictionary;

		public InternalMessageReciever(Cache<CacheKey, object> cache, IMediator mediator, ITextDialogDisplayer textDialogDisplayer, Settings settings,RouteReadingSettings rrSettings)
		{
			this.cache = cache;
			this.mediator = mediator;
			this.textDialogDisplayer = textDialogDisplayer;
			this.settings = settings;
			actionDictionary = new Dictionary<string, Action<string>>();
			actionDictionary.Add("goto", pageName =>
												{
                                                    
													// Disposes and evicts any cached service manager
													// before navigating.
													if (cache.ContainsEntry<IServiceManager>())
													{
														cache.Get<IServiceManager>().SafeDispose();
														cache.Remove<IServiceManager>();
													}

													// The assignment stores whether the target is "Data
													// Synchronization" in AutoStartDataSync, and that
													// same result picks the branch; for that page the
													// back history of both named pages is cleared first.
													if (rrSettings.AutoStartDataSync = pageName.Equals("Data Synchronization"))
													{
														mediator.Publish(new ClearBackHistory("Read Route"));
														mediator.Publish(new ClearBackHistory("Data Synchronization"));
														mediator.Publish(new ChangePage(pageName, false));
													}
													else
													{
														mediator.Publish(new ChangePage(pageName));
													}
								                                });

		}

		private void OnConnectionReceived(IRawCommunications coms)
		{
			// The last callback removes the client from the list when it ends.
			clients.Add(new ASCIIClient(coms, HandleClientCommand, client => clients.Remove(client)));
		}

		private void HandleClientCommand(ASCIIClient client, string command)
		{
			// "goto:Read Route" gives two parts and runs; text with no colon or a second colon
			// gets "error". Keys match case-sensitively.
			var commandDetails = command.Split(':');
			Action<string> action;
			if (commandDetails.Length == 2 && actionDictionary.TryGetValue(commandDetails[0], out action))
			{
				action(commandDetails[1].Trim());
				client.Send("done");
				return;
			}
			
			client.Send("error");
		}

		public void Connect(IContainer container)
		{
			clients = new List<ASCIIClient>();
			listener = new TcpConnectionListener(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(settings["IMR.IPAddress"] ?? "127.0.0.1"), settings["IMR.Port"].ToInt32() ?? 45057),OnConnectionReceived);

		}

		public void Disconnect()
		{
			listener.SafeDispose();
			foreach(var client in clients)
				client.SafeDispose();
		}
	}
}
