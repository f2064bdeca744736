/*
 * Console page for one BLE device. It connects, finds the console characteristics by UUID prefix
 * and wraps them in a BluetoothLEStream. When text is entered, it sends a fixed hex-encoded frame
 * and shows the reply as hex. InitDevice runs unawaited from the constructor, so outputStream
 * stays null until service discovery completes, and it is set only if the write characteristic was
 * found. The exchange runs on a thread-pool task because Read blocks, and results reach the label
 * through updateText, which posts to the main thread.
 */
using FidoUniversal.ble;
using Plugin.BLE.Abstractions.Contracts;
using System;

using System.Linq;
using System.Text;

using System.Threading.Tasks;

using Plugin.BLE.Abstractions.EventArgs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FidoUniversal.ble {
	public class DevicePage : ContentPage {
        IAdapter adapter = null;
        IDevice device = null;
        /// <summary>
        /// consoleChRx becomes the stream's read side and consoleChTx its write side.
        /// </summary>
        ICharacteristic consoleChRx = null;
        ICharacteristic consoleChTx = null;

        BluetoothLEStream outputStream;

        Label labelText = null;

        public DevicePage (IAdapter adapter, IDevice device)	{
            this.adapter = adapter;
            this.device = device;
            InitDevice();

            labelText = new Label();
            labelText.LineBreakMode = LineBreakMode.WordWrap;
            labelText.Text = "DATA\r\n";

            var entry = new Entry();
            // Clears the entry and runs the exchange off the UI thread so the blocking read loop
            // does not freeze the page.
            entry.Completed += (object sender, EventArgs args) => {
                var text = ((Entry)sender).Text;
                ((Entry)sender).Text = "";
                text += '\n';
                Task.Run(() => { sendAndReceiveData(text); });
            };

            // Accomodate iPhone status bar.
            this.Padding = new Thickness(10, Device.OnPlatform(20, 0, 0), 10, 5);

            var layout = new StackLayout();
            layout.Children.Add(entry);
            layout.Children.Add(new ScrollView { Content= labelText });
			Content = layout;
		}

        /// <summary>
        /// Connects, then scans only services whose Name starts with "Unknown" and picks
        /// characteristics by the prefix of their Id string; a later match replaces an earlier one.
        /// Any exception ends discovery silently and leaves outputStream null.
        /// </summary>
        private async void InitDevice() {
            try
            {
                await adapter.ConnectToDeviceAsync(device);
                var services = await device.GetServicesAsync();
                consoleChRx = null;
                consoleChTx = null;
                foreach (IService service in services)
                {
                    if (service.Name.StartsWith("Unknown"))
                    {
                        var characteristics = await service.GetCharacteristicsAsync();
                        foreach(ICharacteristic ch in characteristics)
                        {
                            if (ch.Id.ToString().StartsWith("d973f2e7"))
                            {
                                consoleChRx = ch;
                            }
                            if (ch.Id.ToString().StartsWith("d973f2e8"))
                            {
                                consoleChTx = ch;
                            }
                        }
                    }
                }

                // Only the write side is required; with no read characteristic the stream's Read
                // just waits ReadTimeout and returns 0.
                if (consoleChTx != null)
                {
                    outputStream = new BluetoothLEStream(consoleChRx, consoleChTx);
                }
            }
            catch(Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Appends to the label on the main thread, since callers run on background tasks.
        /// </summary>
        private void updateText(string newText)
        {
            Device.BeginInvokeOnMainThread(() => {
                var currentText = this.labelText.Text;
                currentText += newText;
                this.labelText.Text = currentText;
            });
        }

        private void valueUpdated (object sender, CharacteristicUpdatedEventArgs args) {
			var data = args.Characteristic.Value;
            var text = Encoding.GetEncoding("ASCII").GetString(data, 0, data.Length);
            Device.BeginInvokeOnMainThread(() => {
                var text2 = this.labelText.Text;
                text2 += text;
                this.labelText.Text = text2;
            });
        }

        /// <summary>
        /// Shows each byte as two uppercase hex digits, e.g. bytes 0x0A and 0xFF become "0AFF".
        /// </summary>
        private void hexValueUpdated(object sender, CharacteristicUpdatedEventArgs args)
        {
            var data = args.Characteristic.Value;
            var sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(string.Format("{0:X2}", data[i]));
            }
            updateText(sb.ToString());
        }

         /// <summary>
         /// Writes the fixed frame without waiting for a reply.
         /// </summary>
         private void sendData(string text) {
            updateText("\r\nSEND BIRTH COMMAND...\r\n");
            string data = "022060202020202020202080202021682020602190202020202020202028202020202020202020203023654142812c3c209525453c9803";
            var bytes = hexToBytes(data);
            outputStream.Write(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Writes the frame, then reads up to 128 bytes at a time, appending at readBufferLen,
        /// until the data ends in byte 3 or 15000 ms pass. A Read that times out returns 0 and the
        /// loop just tries again.
        /// </summary>
        private void sendAndReceiveData(string text)
        {
            updateText("\r\nSEND BIRTH COMMAND...\r\n");
            string data = "022060202020202020202080202021682020602190202020202020202028202020202020202020203023654142812c3c209525453c9803";
            var bytes = hexToBytes(data);
            outputStream.Write(bytes, 0, bytes.Length);

            // Read
            long readTimeout = 15000; //15s
            long startTime = Environment.TickCount;

            int readLen = 0;
            int readBufferLen = 0;
            var done = false;
            var buffer = new byte[2048];
            while (readLen >= 0 && !done && Environment.TickCount - startTime < readTimeout)
            {
                readLen = outputStream.Read(buffer, readBufferLen, 128);
                if (readLen > 0)
                {
                    readBufferLen += readLen;
                    // Only the last byte received so far is tested, so a 3 earlier in a chunk does
                    // not end the loop.
                    done = (buffer[readBufferLen - 1] == 3);
                }
            }

            var sb = new StringBuilder();
            for (int i = 0; i < readBufferLen; i++)
            {
                sb.Append(string.Format("{0:X2}", buffer[i]));
            }

            updateText(sb.ToString());
        }

        /// <summary>
        /// Takes two characters per byte: "0a1F" gives {0x0A, 0x1F}. An odd trailing character is
        /// dropped by the integer division, and non-hex text makes Convert.ToByte throw.
        /// </summary>
        private byte[] hexToBytes(string hex)
        {
            var data = new byte[hex.Length / 2];
            for(int i= 0; i< data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(i*2, 2), 16);
            }
            return data;
        }

        /// <summary>
        /// Sends text as ASCII bytes and does nothing when no write characteristic was found.
        /// </summary>
        private void sendText(string text) {
            if (consoleChTx == null) return;
            var data = Encoding.GetEncoding("ASCII").GetBytes(text);
            outputStream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Same behaviour as the Completed handler set up in the constructor.
        /// </summary>
        private  void pv (object sender, EventArgs args) {
			string text = ((Entry)sender).Text;
			((Entry)sender).Text = "";
			text += '\n';
            Task.Run(() => { sendAndReceiveData(text); });
        }

    }
}
