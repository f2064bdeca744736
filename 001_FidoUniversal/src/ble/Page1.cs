/*
 * Lists nearby BLE devices. Pulling to refresh starts a scan, and each discovered device is added
 * to the bound Devices collection and shown by Name and Id. Tapping a device shows an alert and
 * then pushes a DevicePage for it. The scan-timeout event ends the refresh indicator.
 */
using System;



using Xamarin.Forms;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;

using Xamarin.Forms.Xaml;


using System.Collections.ObjectModel;
using Plugin.BLE.Abstractions.EventArgs;

namespace FidoUniversal.ble {
    public class Page1 : ContentPage {
        public ObservableCollection<IDevice> Devices { get; set; } = new ObservableCollection<IDevice> ();

        public IAdapter adapter = CrossBluetoothLE.Current.Adapter;

        public Page1() {
            ListView listView = new ListView();
            adapter.DeviceDiscovered += OnDeviceDiscovered;
            adapter.ScanTimeoutElapsed += (object sender, EventArgs args) => {
                listView.IsRefreshing = false;
            };
            listView.IsPullToRefreshEnabled = true;
            listView.Refreshing += (object sender, EventArgs args) => {
                // The scan task is not awaited; the list stops refreshing when ScanTimeoutElapsed
                // fires.
                adapter.StartScanningForDevicesAsync();
            };

            listView.ItemsSource = Devices;
            listView.ItemTemplate = new DataTemplate(typeof (TextCell));
            listView.ItemTemplate.SetBinding(TextCell.TextProperty, "Name");
            listView.ItemTemplate.SetBinding(TextCell.DetailProperty, "Id");
            listView.ItemTapped += async (sender, e) =>
            {
                listView.IsRefreshing = false;
                await DisplayAlert ("Tapped", e.Item + " row was tapped", "OK");
                ((ListView)sender).SelectedItem = null;
                await Application.Current.MainPage.Navigation.PushAsync (new DevicePage(adapter, (IDevice)e.Item));
            };
            Content = listView;
        }



        void OnDeviceDiscovered (object sender, DeviceEventArgs args) {
            AddOrUpdateDevice(args.Device);
        }

        /// <summary>
        /// Adds without checking for an existing entry, so a device reported twice is listed twice.
        /// </summary>
        void AddOrUpdateDevice(IDevice device)
        {
            Devices.Add(device);
        }
    }
}
