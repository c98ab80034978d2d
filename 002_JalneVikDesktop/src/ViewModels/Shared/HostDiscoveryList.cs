/*
 * Collects addresses from a network scan into an observable list for binding. ScanAsync runs the
 * scan delegate with a three-second timeout. Each host reported through the callback is passed to
 * the UI thread and added through EnsureContains, which trims the address and skips empty or
 * repeated entries. IsScanning blocks overlapping scans and is cleared even when the scan throws;
 * the exception is logged as a warning.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using global::JalneVik.Desktop.Services;
using Serilog;

namespace JalneVik.Desktop.ViewModels.Shared
{
	public partial class HostDiscoveryList : ObservableObject
	{
		public ObservableCollection<string> Addresses
		{
			get
			{
				return this.addresses;
			}
		}

		/// <summary>
		/// Both delegates are optional so a caller can supply its own scan or UI runner; a null
		/// argument falls back to NetworkDiscoveryService and the Avalonia dispatcher.
		/// </summary>
		public HostDiscoveryList(Func<TimeSpan, Action<DiscoveredHost>, Task<System.Collections.Generic.List<DiscoveredHost>>>? scan = null, Action<Action>? runOnUi = null)
		{
			this.scan = ((scan != null) ? scan : new Func<TimeSpan, Action<DiscoveredHost>, Task<System.Collections.Generic.List<DiscoveredHost>>>(HostDiscoveryList.DiscoverHosts));
			this.runOnUi = ((runOnUi != null) ? runOnUi : new Action<Action>(HostDiscoveryList.RunOnUiThread));
		}

		public async Task ScanAsync()
		{
			// A call made while a scan is running returns at once rather than queueing a second
			// scan.
			if (this.IsScanning)
			{
				return;
			}
			this.IsScanning = true;
			try
			{
				await this.scan(TimeSpan.FromSeconds(3.0), new Action<DiscoveredHost>(this.OnHostDiscovered));
			}
			catch (Exception ex)
			{
				Log.Warning(ex, eaa.fkk.dQs());
			}
			finally
			{
				this.IsScanning = false;
			}
		}

		public void EnsureContains(string? address)
		{
			string? text = (address != null) ? address.Trim() : null;
			if (string.IsNullOrEmpty(text) || this.Addresses.Contains(text))
			{
				return;
			}
			this.Addresses.Add(text);
		}

		private void OnHostDiscovered(DiscoveredHost host)
		{
			this.runOnUi(delegate()
			{
				this.EnsureContains(host.IpAddress);
			});
		}

		private static Task<System.Collections.Generic.List<DiscoveredHost>> DiscoverHosts(TimeSpan timeout, Action<DiscoveredHost> onHostFound)
		{
			return NetworkDiscoveryService.DiscoverHostsAsync(timeout, onHostFound);
		}

		private static void RunOnUiThread(Action action)
		{
			// Runs inline when already on the UI thread; otherwise the add is posted and happens
			// later.
			if (Dispatcher.UIThread.CheckAccess())
			{
				action();
				return;
			}
			Dispatcher.UIThread.Post(action);
		}

		private readonly Func<TimeSpan, Action<DiscoveredHost>, Task<System.Collections.Generic.List<DiscoveredHost>>> scan;

		private readonly Action<Action> runOnUi;

		[ObservableProperty]
		private bool isScanning;

		private readonly ObservableCollection<string> addresses = new ObservableCollection<string>();
	}
}
