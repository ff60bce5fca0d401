using System;
using System.Diagnostics;
using System.Threading;
using Obrotro.HDX.ControlPanel.Configuration.VC;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    /// <summary>
    /// Creates the session's modules and collects their data once a second on a background
    /// thread; the pages merge the collected data on the UI thread.
    /// </summary>
    public class ConfigManager
    {
        Client client;
        Network network;
        BranchRepeater branchRepeater;
        Audio audio;
        Flash flash;
        Graphics graphics;
        MediaStream mediaStream;
        Printer printer;
        SmartCard smartCard;
        USB usb;

        VirtualChannel[] channels;
        ManualResetEvent stopCollecting = new ManualResetEvent(false);
        Thread collector;

        /// <summary>
        /// A module whose constructor throws (Audio, SmartCard) makes this constructor throw.
        /// </summary>
        public ConfigManager()
        {
            // Flash's constructor reads Client and Network, so both come first.
            client = new Client();
            network = new Network();
            branchRepeater = new BranchRepeater();
            audio = new Audio();
            flash = new Flash(this);
            graphics = new Graphics();
            mediaStream = new MediaStream();
            printer = new Printer();
            smartCard = new SmartCard();
            usb = new USB();
            channels = new VirtualChannel[] { audio, flash, graphics, mediaStream, printer, smartCard, usb };

            collector = new Thread(Collect);
            collector.IsBackground = true;
            collector.Start();
        }

        void Collect()
        {
            while (!stopCollecting.WaitOne(1000))
            {
                try
                {
                    network.CollectData();

                    foreach (VirtualChannel channel in channels)
                        channel.CollectData();

                    if (branchRepeater.DetectingBranchRepeater)
                        branchRepeater.DetectBranchRepeater();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Fail to collect data: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Stops the collection, waiting for a round in progress, then closes every module.
        /// </summary>
        public void Close()
        {
            stopCollecting.Set();
            collector.Join();

            network.Close();
            branchRepeater.Close();

            foreach (VirtualChannel channel in channels)
                channel.Close();
        }

        public Client Client { get { return client; } }

        public Network Network { get { return network; } }

        public BranchRepeater BranchRepeater { get { return branchRepeater; } }

        public Audio Audio { get { return audio; } }

        public Flash Flash { get { return flash; } }

        public Graphics Graphics { get { return graphics; } }

        public MediaStream MediaStream { get { return mediaStream; } }

        public Printer Printer { get { return printer; } }

        public SmartCard SmartCard { get { return smartCard; } }

        public USB USB { get { return usb; } }
    }
}
