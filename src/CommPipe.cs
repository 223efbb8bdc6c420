/*
 * Links this window to another process over two local named pipes. A background worker hosts a
 * server pipe, reads text lines from it and hands each line to CommParser, which posts the parsed
 * values to the window's UI thread. A second worker polls one outgoing string slot and opens a new
 * client connection to the command pipe for every message it finds there. SendMessage fills that
 * slot directly or, while UseMessageList is set, adds to a queue that a third worker feeds into
 * the slot one item at a time. Two dispatcher timers clear flags after a quiet period: one marks
 * incoming data as stopped, the other ends list mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Threading;

namespace NFS16_Cinematic_Tools
{
    /// <summary>
    /// Owns the pipe workers and both timers. The receiver and sender loops never return, so they
    /// keep running for the whole life of the process once the constructor starts them.
    /// </summary>
    public class CommPipe
    {
        /// <summary>
        /// While true, SendMessage queues every command instead of using the single send slot. It
        /// is cleared by MessageListTimer three seconds after list mode queues its first command,
        /// or by the list worker when it finds the queue empty.
        /// </summary>
        public bool UseMessageList;

        /// <summary>
        /// Commands waiting for the send slot, oldest first; the list worker always takes index 0.
        /// Its lock also keeps SendMessage and the list worker from both filling MessageToSend.
        /// </summary>
        private List<string> MessageList = new List<string>();

        /// <summary>
        /// An empty string marks the single send slot as free. The sender thread writes whatever is
        /// here and then clears it. Because this starts non-empty, this text is the first message
        /// sent once the command pipe accepts a connection. SendMessage and the list worker each
        /// check and fill it under MessageList's lock, which also guards the list itself.
        /// </summary>
        private string MessageToSend = "Knock Knock\n";

        /// <summary>
        /// Starts true and is set true again for each received line. ReceiveDataTimer clears it
        /// after half a second with no new line.
        /// </summary>
        private bool PipeReceivingData = true;

        /// <summary>
        /// Returns true if a line arrived within about the last 0.5 seconds, or if less than 0.5
        /// seconds have passed since construction.
        /// </summary>
        public bool IsReceivingData()
        {
            return this.PipeReceivingData;
        }

        /// <summary>
        /// Runs the server-side read loop; started in the constructor.
        /// </summary>
        private readonly BackgroundWorker MessageReceiver = new BackgroundWorker();

        /// <summary>
        /// Polls MessageToSend and writes each value it finds on its own connection.
        /// </summary>
        private readonly BackgroundWorker MessageSender = new BackgroundWorker();

        /// <summary>
        /// Started on demand by SendMessage, and started again by its completion handler while
        /// commands remain queued.
        /// </summary>
        private readonly BackgroundWorker MessageListWorker = new BackgroundWorker();

        private readonly DispatcherTimer ReceiveDataTimer = new DispatcherTimer();

        private readonly DispatcherTimer MessageListTimer = new DispatcherTimer();

        // Constructor
        public CommPipe(MainWindow instance)
        {
            // A DispatcherTimer created with the default constructor ticks on the dispatcher of
            // the creating thread, so both tick handlers run on the thread that constructs
            // CommPipe.
            this.ReceiveDataTimer.Interval = TimeSpan.FromSeconds(0.5);
            this.ReceiveDataTimer.Tick += this.ReceiveDataTimer_Tick;

            // Three seconds after list mode queues its first command, the tick switches
            // SendMessage back to the slot path, even if commands are still queued.
            this.MessageListTimer.Interval = TimeSpan.FromSeconds(3);
            this.MessageListTimer.Tick += this.MessageListTimer_Tick;

            // Sets background work for both send and receiving pipes with assigned functions below.
            // MessageListWorker is attached to sender and it will send both directly and from message list.
            this.MessageReceiver.DoWork += this.MessageReceiver_DoWork;
            this.MessageSender.DoWork += this.MessageSender_DoWork;
            this.MessageListWorker.DoWork += this.MessageListWorker_DoWork;
            this.MessageListWorker.RunWorkerCompleted += this.MessageListWorker_RunWorkerCompleted;
            this.MessageReceiver.RunWorkerAsync();
            this.MessageSender.RunWorkerAsync();

            // Catches MainWindow instance to interact with.
            this._instance = instance;
            // Because the timer starts here, the flag drops to false 0.5 seconds after
            // construction unless a line arrives first.
            this.ReceiveDataTimer.Start();
        }

        void MessageListTimer_Tick(object sender, EventArgs e)
        {
            // Only later SendMessage calls are affected. Commands already in MessageList stay
            // there, and the worker keeps handing them over.
            this.UseMessageList = false;
            this.MessageListTimer.Stop();
        }

        void ReceiveDataTimer_Tick(object sender, EventArgs e)
        {
            this.PipeReceivingData = false;
            this.ReceiveDataTimer.Stop();
        }

        // Hands queued messages to the sender one by one, then waits briefly for the list to be replenished before stopping.
        private void MessageListWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The outer loop catches late additions. After the queue empties, the worker sleeps
            // 500 ms and goes round again if anything was added in the meantime.
            do
            {
                while (this.MessageList.Count > 0)
                {
                    lock (this.MessageList)
                    {
                        // The head moves only after the sender has cleared the slot, so a queued
                        // command never replaces one that has not been written yet. With three
                        // commands queued, each waits here, checking every 10 ms, until the sender
                        // thread empties the slot.
                        if (this.MessageToSend == "")
                        {
                            this.MessageToSend = this.MessageList[0];
                            this.MessageList.RemoveAt(0);
                        }
                    }

                    // The short pause keeps this loop from spinning while the sender connects and
                    // writes.
                    Thread.Sleep(10);
                }

                Thread.Sleep(500);
            }
            while (this.MessageList.Count > 0);

            // Reached once the queue has stayed empty through the 500 ms wait, so SendMessage goes
            // back to the direct slot.
            this.UseMessageList = false;

        }

        // A command queued after the worker's last look at the list found it still busy and
        // started no run, so a new run sends it.
        void MessageListWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.MessageList.Count > 0)
            {
                this.MessageListWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The slot's only consumer. It checks the slot once per millisecond and, for each
        /// non-empty value, connects, writes the whole string and closes, so every message travels
        /// on a separate connection.
        /// </summary>
        private void MessageSender_DoWork(object sender, DoWorkEventArgs e)
        {
            // This while ensures that the thread does not exit.
            while (true)
            {
                if (this.MessageToSend == "")
                {
                    Thread.Sleep(1);
                    continue;
                }

                // Establishes connection and sends message.
                var sendpipe = new NamedPipeClientStream(".", "NFSCommandReceiver", PipeDirection.Out);
                // Connect has no timeout, so this worker blocks until the command pipe's server
                // accepts. The slot stays filled the whole time: direct SendMessage calls are
                // dropped and the list worker keeps waiting.
                sendpipe.Connect();
                sendpipe.Flush();
                // No terminator is added here, so a newline has to be part of the string, as it is
                // in the slot's starting value. The other side must decode with the same default
                // code page.
                var bytes = Encoding.Default.GetBytes(this.MessageToSend);
                sendpipe.Write(bytes, 0, bytes.Length);
                sendpipe.Flush();
                sendpipe.Dispose();
                // Clearing the slot only after the write finishes lets SendMessage and the list
                // worker fill it again. Until then they treat it as busy.
                this.MessageToSend = "";
            }

        }

        /// <summary>
        /// Handles one client at a time. Only a single pipe instance is allowed; each connection is
        /// read line by line until the client leaves, and then a fresh pipe with the same name and
        /// security is built for the next client.
        /// </summary>
        private void MessageReceiver_DoWork(object sender, DoWorkEventArgs e)
        {
            string line = "";

            // This loop keeps the worker running in the background
            // and also Window doesn't hang in case disconnection.
            while (true)
            {
                // Instancing the PipeSecurity allow another application (NFSU16) to connect with us.
                var ps = new PipeSecurity();
                // The Users group gets read, write and new-instance rights so that a process
                // running as a normal user can connect to this pipe. The accounts are named by their
                // well-known SIDs, since their names differ with the language of Windows.
                ps.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    PipeAccessRights.ReadData | PipeAccessRights.WriteData | PipeAccessRights.ReadAttributes |
                    PipeAccessRights.WriteAttributes | PipeAccessRights.ReadExtendedAttributes |
                    PipeAccessRights.WriteExtendedAttributes | PipeAccessRights.CreateNewInstance |
                    PipeAccessRights.ReadPermissions, AccessControlType.Allow));
                // The creator-owner and the local system account get full control of the pipe in
                // addition to the Users rights above.
                ps.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null),
                    PipeAccessRights.FullControl, AccessControlType.Allow));
                ps.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    PipeAccessRights.FullControl, AccessControlType.Allow));

                // Settings the pipe mode, specifying options and buffers along with security.
                var receiverpipe = new NamedPipeServerStream("NFSMessageSender", PipeDirection.InOut, 1,
                    PipeTransmissionMode.Message, PipeOptions.None, 1024 * 2, 1024 * 2, ps);

                // Pipe waits for connection
                receiverpipe.WaitForConnection();
                // The reader decodes with StreamReader's default UTF-8 encoding. It is never
                // disposed, because disposing it would also close the pipe, which is disposed
                // below instead.
                var reader = new StreamReader(receiverpipe);

                // Sitting in this loop until pipe disconnects.
                while (receiverpipe.IsConnected)
                {
                    // Save input in a variable.
                    line = reader.ReadLine();

                    // Ensures that a line was actually read.
                    if (line != null)
                    {
                        // Each received line marks data as flowing and restarts the 0.5-second
                        // timer that clears the flag (Start alone does nothing on a running timer).
                        PipeReceivingData = true;
                        // Splitting and parsing run on this worker thread. Only the control
                        // updates are posted to the UI dispatcher inside CommParser.
                        CommParser(line);
                        this.ReceiveDataTimer.Stop();
                        this.ReceiveDataTimer.Start();
                    }
                }
                // Reached when IsConnected turns false. A ReadLine that returns null at end of
                // stream just goes back to that check. The pipe is closed so the next pass can
                // create a new single instance under the same name.
                receiverpipe.Disconnect();
                receiverpipe.Dispose();
            }
        }

        /// <summary>
        /// In list mode every command is kept and sent in order. Otherwise a command takes the slot
        /// only if it is free and is silently dropped if an earlier message is still waiting or
        /// being written, so two quick calls outside list mode can send only the first.
        /// </summary>
        public void SendMessage(string command)
        {
            if (this.UseMessageList)
            {
                lock (this.MessageList)
                {
                    this.MessageList.Add(command);
                }

                // A command added while the worker is still running is not lost: the worker's own
                // loop or its completion handler picks it up.
                if (!this.MessageListWorker.IsBusy)
                {
                    this.MessageListWorker.RunWorkerAsync();
                }

                // The three-second window counts from the first queued command only; later
                // commands do not extend it.
                if (!this.MessageListTimer.IsEnabled)
                {
                    this.MessageListTimer.Start();
                }
            }
            else
            {
                lock (this.MessageList)
                {
                    // Takes the same lock as the list worker, so the two cannot both find the slot
                    // empty and overwrite each other's command.
                    if (this.MessageToSend == "")
                    {
                        this.MessageToSend = command;
                    }
                }
            }
        }

        /// <summary>
        /// The window whose controls and members CommParser fills; set in the constructor.
        /// </summary>
        MainWindow _instance;

        private void CommParser(String input) // Converts data sent from CameraController to commands to interact with UI.
        {
            // The fixed en-US culture makes '.' the decimal separator whatever the user's regional
            // settings are. The comma replacement below first turns input such as 0,25 into 0.25.
            var en = new CultureInfo("en-US");
            input = input.Replace(',', '.');
            // Tokens are split on single spaces, so two spaces in a row give an empty token that
            // fails to parse. Any line whose first token differs is ignored.
            var arguments = input.Split(' ').ToList();

            if (arguments[0] == "visualEnvironmentData")
            {

                // BeginInvoke queues the assignments on the window's UI thread and returns at
                // once. The lambda captures the arguments list.
                _instance.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // c walks the tokens in a fixed order: 123 values follow the name, at indexes
                    // 1 to 123. A message with fewer tokens throws on the UI thread partway
                    // through, and the controls set before that point keep their new values.
                    int c = 1;

                    _instance.colCor_brightness_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.colCor_brightness_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.colCor_brightness_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.colCor_contrast_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.colCor_contrast_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.colCor_contrast_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.colCor_saturation_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.colCor_saturation_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.colCor_saturation_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.colCor_hue.Value = decimal.Parse(arguments[c++], en);
                    _instance.colCor_MaxHDR.Value = decimal.Parse(arguments[c++], en);

                    // Flags arrive as bytes, and Convert.ToBoolean maps 0 to false and any other
                    // value to true, so 1 checks the box. Byte.Parse rejects negative values and
                    // values above 255.
                    _instance.colCor_colorGrading.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.colCor_enable.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));

                    _instance.dof_focusDistance.Value = decimal.Parse(arguments[c++], en);
                    _instance.dof_blurFactor.Value = decimal.Parse(arguments[c++], en);
                    _instance.dof_blurAdd.Value = decimal.Parse(arguments[c++], en);
                    // Parsed as an integer, so a token containing a decimal point fails here.
                    _instance.dof_blurFilter.SelectedIndex = Int32.Parse(arguments[c++], en);

                    // These ten values, tokens 18 to 27, go to plain window members rather than
                    // controls. Only the set chosen by the focus mode below is copied onto the
                    // visible focus controls.
                    _instance.dof_simple_maxBlur = decimal.Parse(arguments[c++], en);
                    _instance.dof_simple_nearStart = decimal.Parse(arguments[c++], en);
                    _instance.dof_simple_nearEnd = decimal.Parse(arguments[c++], en);
                    _instance.dof_simple_farStart = decimal.Parse(arguments[c++], en);
                    _instance.dof_simple_farEnd = decimal.Parse(arguments[c++], en);

                    _instance.dof_sprite_maxBlur = decimal.Parse(arguments[c++], en);
                    _instance.dof_sprite_nearStart = decimal.Parse(arguments[c++], en);
                    _instance.dof_sprite_nearEnd = decimal.Parse(arguments[c++], en);
                    _instance.dof_sprite_farStart = decimal.Parse(arguments[c++], en);
                    _instance.dof_sprite_farEnd = decimal.Parse(arguments[c++], en);

                    _instance.dof_ironsightStartFade.Value = decimal.Parse(arguments[c++], en);
                    _instance.dof_ironsightFocalDistance.Value = decimal.Parse(arguments[c++], en);
                    _instance.dof_ironsightCircleDistance.Value = decimal.Parse(arguments[c++], en);
                    _instance.dof_ironsightHipToIronsightsFade.Value = decimal.Parse(arguments[c++], en);

                    _instance.dof_enable.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.dof_ironsightsDof.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.dof_ironsightsDofCircleBlur.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    // The mode is token 35. It is read before the branch below so the branch can
                    // choose which stored set to show.
                    _instance.dof_dofType.SelectedIndex = int.Parse(arguments[c++]);

                    // Index 0 shows the simple set; any other index shows the sprite set.
                    if (_instance.dof_dofType.SelectedIndex == 0)
                    {
                        _instance.dof_maxBlur.Value = _instance.dof_simple_maxBlur;
                        _instance.dof_nearStart.Value = _instance.dof_simple_nearStart;
                        _instance.dof_nearEnd.Value = _instance.dof_simple_nearEnd;
                        _instance.dof_farStart.Value = _instance.dof_simple_farStart;
                        _instance.dof_farEnd.Value = _instance.dof_simple_farEnd;
                    } 
                    else
                    {
                        _instance.dof_maxBlur.Value = _instance.dof_sprite_maxBlur;
                        _instance.dof_nearStart.Value = _instance.dof_sprite_nearStart;
                        _instance.dof_nearEnd.Value = _instance.dof_sprite_nearEnd;
                        _instance.dof_farStart.Value = _instance.dof_sprite_farStart;
                        _instance.dof_farEnd.Value = _instance.dof_sprite_farEnd;
                    }

                    // The copy above uses no tokens, so c continues at 36 here.
                    _instance.filmGrain_color_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.filmGrain_color_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.filmGrain_color_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.filmGrain_textureScale_X.Value = decimal.Parse(arguments[c++], en);
                    _instance.filmGrain_textureScale_Y.Value = decimal.Parse(arguments[c++], en);

                    _instance.filmGrain_enable.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.filmGrain_random.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.filmGrain_linearFiltering.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));

                    // Colour values always come as red, green, blue in that order.
                    _instance.outLight_sunColor_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunColor_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunColor_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_sunLuminance_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunLuminance_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunLuminance_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_sunIlluminance_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunIlluminance_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunIlluminance_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_outerSpaceSunLuminance_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_outerSpaceSunLuminance_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_outerSpaceSunLuminance_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_outerSpaceSunIlluminance1_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_outerSpaceSunIlluminance1_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_outerSpaceSunIlluminance1_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_outerSpaceSunIlluminance2_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_outerSpaceSunIlluminance2_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_outerSpaceSunIlluminance2_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_skyColor_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_skyColor_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_skyColor_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_groundColor_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_groundColor_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_groundColor_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_sunRotation_X.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunRotation_Y.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_specularScale.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_sunIntensity.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_ambient.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_scale.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_power.Value = decimal.Parse(arguments[c++], en);
                    _instance.outLight_distortion.Value = decimal.Parse(arguments[c++], en);

                    _instance.outLight_enable.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));

                    _instance.sky_sunSize.Value = decimal.Parse(arguments[c++], en);
                    _instance.sky_sunScale.Value = decimal.Parse(arguments[c++], en);
                    _instance.sky_bounceScale.Value = decimal.Parse(arguments[c++], en);
                    _instance.sky_luminanceScale.Value = decimal.Parse(arguments[c++], en);

                    _instance.sky_uvMinX.Value = decimal.Parse(arguments[c++], en);
                    _instance.sky_uvMaxX.Value = decimal.Parse(arguments[c++], en);
                    _instance.sky_uvMinY.Value = decimal.Parse(arguments[c++], en);
                    _instance.sky_uvMaxY.Value = decimal.Parse(arguments[c++], en);

                    _instance.sky_tileFactor.Value = decimal.Parse(arguments[c++], en);
                    _instance.sky_rotation.Value = decimal.Parse(arguments[c++], en);

                    _instance.sky_enable.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));

                    _instance.tmap_bloom_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_bloom_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_bloom_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.tmap_EV.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_compensation.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_darkestExclude.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_brightestExclude.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_darkAdaptationTime.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_lightAdaptationTime.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_higherThreshold.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_lowerThreshold.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_minEV.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_maxEV.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_spotMeterScale.Value = decimal.Parse(arguments[c++], en);
                    
                    // The tone-map and bloom method indexes are tokens 102 and 103.
                    _instance.tmap_tonemapMethod.SelectedIndex = int.Parse(arguments[c++]);
                    _instance.tmap_bloomMethod.SelectedIndex = int.Parse(arguments[c++]);

                    _instance.tmap_gaussianSharpness.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_fftThreshold.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_fftCutoff.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_fftKernelScale.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_fftKernelRotation.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_fftSpikeScaleLimit.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_chromoScale.Value = decimal.Parse(arguments[c++], en);
                    _instance.tmap_chromoOffset.Value = decimal.Parse(arguments[c++], en);

                    // The four tone-map flags follow the same 0 or non-zero rule as the other
                    // check boxes.
                    _instance.tmap_automaticExposure.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.tmap_clampEV.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.tmap_fftEnableSpikeScaleLimit.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));
                    _instance.tmap_chromostereopsis.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));

                    _instance.vignette_color_Red.Value = decimal.Parse(arguments[c++], en);
                    _instance.vignette_color_Green.Value = decimal.Parse(arguments[c++], en);
                    _instance.vignette_color_Blue.Value = decimal.Parse(arguments[c++], en);

                    _instance.vignette_scale_X.Value = decimal.Parse(arguments[c++], en);
                    _instance.vignette_scale_Y.Value = decimal.Parse(arguments[c++], en);

                    _instance.vignette_exponent.Value = decimal.Parse(arguments[c++], en);
                    _instance.vignette_opacity.Value = decimal.Parse(arguments[c++], en);

                    // Last token read, index 123; anything after it is ignored.
                    _instance.vignette_enable.IsChecked = Convert.ToBoolean(Byte.Parse(arguments[c++]));

                }));
            }
        }
    }
}
