/*
 * End-to-end tests of the program's forms, driven through the Ui helper. The helper finds controls
 * by name, clicks buttons, reaches private members by reflection, and answers and records message
 * boxes. Tests that need a receiver call Connect, which starts a fresh bus script and connects
 * through the start dialog. Dispose stops Plant, clears Program.bus and kills the script, so no
 * connection survives into the next test. Checks on what reached a receiver search the lines the
 * script printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ElreTra;
using NORVORA;
using Xunit;

namespace Tests
{
    public class ProgramTests : IDisposable
    {
        BusStandIn bus;

        public ProgramTests()
        {
            // Each instance starts in English, so message box captions read Error or Information.
            Ui.Language("en");
        }

        public void Dispose()
        {
            Plant.stop();
            // Cleared so that the next test does not find the bus object left from this one.
            Program.bus = null;
            if (bus != null)
                bus.Dispose();
        }

        void Connect()
        {
            bus = new BusStandIn();
            // connect returns whether connecting on the given port succeeded.
            Assert.True(new frmBSASelection().connect(bus.Port));
        }

        /// <summary>
        /// Uses the values that receiver 0x21 reports in BusTests: carrier 38, remote 0x1C, toggle
        /// on, medium tolerance.
        /// </summary>
        static devParameters Receiver(byte address) =>
            new devParameters { address = address, carrier = 38, remoteaddress = 0x1C, toggle = true, tolerance = ABIRTolerance.MEDIUM };

        /// <summary>
        /// A no-repeat command with a fixed five-byte header and one data byte, reused as file
        /// content, as a command to write and as an existing command.
        /// </summary>
        static ABIRStoredCommand Light(byte slot, byte key) =>
            new ABIRStoredCommand(ABIRCommandBinding.BINDING_NO_REPEAT, slot, key, new byte[] { 0x40, 0x07, 0x12, 0x21, 0x4A }, new byte[] { 0x02 });

        /// <summary>
        /// Clicking Store must close the form with OK, after which _cmd holds the built command.
        /// </summary>
        static ABIRStoredCommand Store(frmCommandDetails form)
        {
            Ui.Click(form, "btnStore");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            return form._cmd;
        }

        [Fact]
        public void StartDialogConnectsGoesOfflineOrExits()
        {
            bus = new BusStandIn();
            var start = new frmBSASelection();
            start.Show();
            // A port that does not exist must give exactly one Error box and leave the dialog
            // without an OK result.
            Ui.Get<ComboBox>(start, "cboPort").Text = "/tmp/no-such-port";
            Assert.Equal(new[] { "Error" }, Ui.AnsweringMessageBoxes(() => Ui.Click(start, "btnConnect")));
            Assert.NotEqual(DialogResult.OK, start.DialogResult);

            Ui.Get<ComboBox>(start, "cboPort").Text = bus.Port;
            Ui.Click(start, "btnConnect");
            Assert.Equal(DialogResult.OK, start.DialogResult);
            // On success the program's bus is the very object Plant.ab, already initialised.
            Assert.Same(Plant.ab, Program.bus);
            Assert.True(Program.bus.inited);

            var offline = new frmBSASelection();
            offline.Show();
            // Offline ends the dialog with Ignore, and closing it without a choice ends it with
            // Abort.
            Ui.Click(offline, "btnOffline");
            Assert.Equal(DialogResult.Ignore, offline.DialogResult);
            var exit = new frmBSASelection();
            exit.Show();
            exit.Close();
            Assert.Equal(DialogResult.Abort, exit.DialogResult);
        }

        [Fact]
        public void LanguageChosenAtStartIsKeptForTheNextStart()
        {
            var start = new frmBSASelection();
            var languages = Ui.Get<ComboBox>(start, "cboLanguage");
            // Choosing Italian must relabel the open form at once.
            languages.SelectedItem = Program.getLangById("it");
            Assert.Equal("Porta seriale", Ui.Get<Label>(start, "lblPort").Text);
            // checkIni reads the stored choice back. After English is forced it must restore
            // Italian, which shows that the selection was saved.
            Program.linguaCorr = Program.getLangById("en");
            Ui.Call(typeof(Program), "checkIni");
            Assert.Equal("it", Program.linguaCorr.id);
            // Selects English again so that the stored choice does not carry Italian into later
            // tests.
            languages.SelectedItem = Program.getLangById("en");
        }

        [Theory]
        [InlineData("en", "Search", "Configuration files manager", "address")]
        [InlineData("it", "Cerca", "Gestione file di configurazione", "indirizzo")]
        public void Languages_LocalizeFormsAndMessages(string id, string search, string offlineTitle, string address)
        {
            // Localizing a form sets its control and window texts from the current language, and
            // messages come from the same language.
            Ui.Language(id);
            var main = new frmMain();
            TranslationManager.localize(main);
            Assert.Equal(search, Ui.Get<Button>(main, "btnSearch").Text);
            var offline = new frmOfflineManagement();
            TranslationManager.localize(offline);
            Assert.Equal(offlineTitle, offline.Text);
            Assert.Equal(address, Program.linguaCorr.getMessaggioByName("address"));
        }

        [Fact]
        public void LanguageFiles_HoldEveryMessageTheProgramAsksFor()
        {
            // Collects every name passed as a string literal to getMessaggioByName under the
            // program folder; the pattern sees only literal names, so item23 to item27 are added
            // by hand. getMessaggioByName returns the bare name when a message is missing, so a
            // gap would show the key instead of failing.
            var asked = Directory.GetFiles(Path.Combine(BusStandIn.Root, "NORVORA"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "getMessaggioByName\\(\"(\\w+)\"\\)").Cast<Match>().Select(m => m.Groups[1].Value))
                .Concat(Enumerable.Range(23, 5).Select(i => "item" + i)).Distinct().ToList();
            var languages = xmlParser.getLingue();
            // Exactly two language files, en and it, are expected, and each must hold every
            // collected name.
            Assert.Equal(new[] { "en", "it" }, languages.Select(l => l.id).OrderBy(x => x));
            foreach (language l in languages)
                Assert.DoesNotContain(asked, name => !l.messaggi.ContainsKey(name));
        }

        [Fact]
        public void SearchListsTheReceiversOfEachSubBranch()
        {
            Connect();
            var main = new frmMain();
            main.Show();
            var list = Ui.Get<ListView>(main, "lstDevices");
            Ui.Click(main, "btnSearch");
            // Subbranch 0 lists 0x21 and 0x22, and the first row shows address, remote, carrier,
            // toggle and tolerance as text.
            Assert.True(Ui.Until(() => list.Items.Count == 2));
            Assert.Equal(new[] { "21", "22" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal(new[] { "21", "1C", "38", "yes", "medium" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

            // The next search waits up to 5 s for the button to be enabled again.
            Assert.True(Ui.Until(() => Ui.Get<Button>(main, "btnSearch").Enabled, 5));
            // Index 1 of the subbranch box searches subbranch 1, where only 0x23 answers.
            Ui.Get<ComboBox>(main, "cboSubBranch").SelectedIndex = 1;
            Ui.Click(main, "btnSearch");
            Assert.True(Ui.Until(() => list.Items.Count == 1));
            Assert.Equal("23", list.Items[0].Text);
            Assert.True(Ui.Until(() => Ui.Get<Button>(main, "btnSearch").Enabled, 5));
            main.Close();
        }

        [Fact]
        public void ParametersAreWrittenToTheReceiver()
        {
            Connect();
            var form = new frmParameters(Receiver(0x22));
            form.Show();
            // Remote 0x0A and tolerance index 2 are written to 0x22. The script must then print
            // the parameters frame it received for that receiver.
            Ui.Get<NumericUpDown>(form, "numRemote").Value = 0x0A;
            Ui.Get<ComboBox>(form, "cboTolerance").SelectedIndex = 2;
            Ui.Click(form, "btnWrite");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.True(Ui.Until(() => bus.Printed("got    type 0D CENTRAL_UNIT 01 -> SHARED_RESOURCES 22 sub 0 data 99 00 1D 01 01 04 22 01 0A 26 01 03")));
        }

        /// <summary>
        /// Shows the form with a progress window attached and waits until the form is enabled again
        /// with count rows. It also requires that no message box appeared and that the progress
        /// window ended hidden.
        /// </summary>
        static ListView ReadCommands(frmCommands form, int count)
        {
            form.supportForm = new frmProgressBar();
            form.Show();
            var list = Ui.Get<ListView>(form, "lstCommands");
            Assert.Empty(Ui.AnsweringMessageBoxes(() => Assert.True(Ui.Until(() => form.Enabled && list.Items.Count == count))));
            Assert.False(form.supportForm.Visible);
            return list;
        }

        [Fact]
        public void ReceiverCommandsAreReadWrittenAndCleared()
        {
            Connect();
            var form = new frmCommands(Receiver(0x21));
            // Receiver 0x21 answers with one stored command, whose row shows key, device type,
            // destination, action and repeat.
            var list = ReadCommands(form, 1);
            Assert.Equal(new[] { "0C", "BINARY_OUTPUT", "12", "Change state", "no" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

            // Writes the light to slot 1 with key 0x05 and then clears slot 0 with an empty
            // NO_BINDING command, so a fresh read again finds one command, now with key 05.
            Assert.True(form.writeCommand(Light(1, 0x05)));
            Assert.True(form.writeCommand(new ABIRStoredCommand(ABIRCommandBinding.NO_BINDING, 0, 0, null, null)));
            form.Close();

            list = ReadCommands(new frmCommands(Receiver(0x21)), 1);
            Assert.Equal("05", list.Items[0].Text);
        }

        [Fact]
        public void ConfigurationFileReachesTheReceiver()
        {
            Connect();
            string file = Path.GetTempFileName();
            // The file's parameters set no address, yet the printed parameters frame goes to
            // receiver 21, the receiver the form was opened for.
            var fileParameters = new devParameters { carrier = 40, remoteaddress = 0x0B, toggle = false, tolerance = ABIRTolerance.MAXIMUM };
            savefileManager.saveFile(file, savefileManager.confToString(fileParameters, new List<ABIRStoredCommand> { Light(2, 0x09) }));
            devParameters pars;
            List<ABIRStoredCommand> commands;
            // Round trip through the encrypted file before the parsed values are sent.
            Assert.True(savefileManager.stringToConf(savefileManager.loadFile(file), out pars, out commands));

            var form = new frmCommands(Receiver(0x21));
            ReadCommands(form, 1);
            // writeConfiguration sends the parameters and then the commands, and each check below
            // looks for a frame the script printed as received.
            Assert.True(form.writeConfiguration(pars, commands));
            Assert.True(bus.Printed("got    type 0D CENTRAL_UNIT 01 -> SHARED_RESOURCES 21 sub 0 data 99 00 1D 01 01 04 21 01 0B 28 00 03"));
            Assert.True(bus.Printed("data 1D 00 00 00 00 00 00 00"));
            Assert.True(bus.Printed("data 1D 42 09 40 07 12 21 4A 02"));
            form.Close();
        }

        [Fact]
        public void WizardStoresTheCommandForALightAndADimmerLevel()
        {
            // No Connect here: the command is only built, not written, and it goes to slot 3.
            var form = new frmCommandDetails(null, Receiver(0x21), 3, true);
            form.Show();
            Ui.Get<NumericUpDown>(form, "numDstAddress").Value = 0x12;
            // Key and routing are set through Text and come back as keyCode 7 and as subbranch 2
            // of the message.
            Ui.Get<NumericUpDown>(form, "numRemoteKey").Text = "7";
            Ui.Get<NumericUpDown>(form, "numDstRouting").Text = "2";
            var light = Store(form);
            Assert.Equal(7, light.keyCode);
            Assert.Equal(2, light.ABMessage.dstSubBranch);
            Assert.Equal(ABIRCommandBinding.BINDING_NO_REPEAT, light.binding);
            Assert.Equal(3, light.slotIndex);
            Assert.Equal(ABDeviceType.BINARY_OUTPUT, light.ABMessage.dstType);
            Assert.Equal(ABMessageType.OPERATING_CONTROL_2, light.ABMessage.msgType);
            Assert.Equal(0x12, light.ABMessage.dstAddress);
            Assert.Equal(new byte[] { 0x02 }, light.ABMessage.ABMEssageData);

            form = new frmCommandDetails(null, Receiver(0x21), 4, true);
            form.Show();
            // Device type index 1 with the DIMMER command type gives an analog output message of
            // type ON_OFF_ANALOG_CONTROL. Level 40 must read back in the list as "Set level 40%".
            Ui.Get<ComboBox>(form, "cboDeviceType").SelectedIndex = 1;
            var types = Ui.Get<ComboBox>(form, "cboCommandType");
            types.SelectedItem = types.Items.Cast<ByteComboItem>().First(i => i.id == (byte)ABCommandType.DIMMER);
            Ui.Get<NumericUpDown>(form, "numDimmerLevel").Value = 40;
            Ui.Get<NumericUpDown>(form, "numDstAddress").Value = 0x13;
            // Checking Repeat makes the binding BINDING_REPEAT.
            Ui.Get<CheckBox>(form, "chkRepeat").Checked = true;
            var dimmer = Store(form);
            Assert.Equal(ABIRCommandBinding.BINDING_REPEAT, dimmer.binding);
            Assert.Equal(ABDeviceType.ANALOG_OUTPUT, dimmer.ABMessage.dstType);
            Assert.Equal(ABMessageType.ON_OFF_ANALOG_CONTROL, dimmer.ABMessage.msgType);
            Assert.Equal(new byte[] { 0x51, 0x58, 0x00 }, dimmer.ABMessage.ABMEssageData);
            var list = new ListView();
            frmOfflineManagement.compilaListaComandi(list, new List<ABIRStoredCommand> { dimmer });
            Assert.Equal("Set level 40%", list.Items[0].SubItems[3].Text);
        }

        [Fact]
        public void ManualHexCommandIsCheckedBeforeItIsStored()
        {
            var form = new frmCommandDetails(null, Receiver(0x21), 5, true);
            form.Show();
            // Index 1 takes the command as hex text, where the first five bytes become the header
            // and the rest become the data.
            Ui.Get<ComboBox>(form, "cboElreTraCommand").SelectedIndex = 1;
            Ui.Get<TextBox>(form, "txtCommand").Text = "40 07 12 21 4A 01";
            var cmd = Store(form);
            Assert.Equal(0x12, cmd.ABMessage.dstAddress);
            Assert.Equal(new byte[] { 0x01 }, cmd.ABMessage.ABMEssageData);

            // validateMessage is private and is reached by reflection. Changing the second or the
            // first header byte of the same message must make it fail.
            Assert.False((bool)Ui.Call(form, "validateMessage", new byte[] { 0x40, 0x08, 0x12, 0x21, 0x4A }, new byte[] { 0x01 }));
            Assert.False((bool)Ui.Call(form, "validateMessage", new byte[] { 0x98, 0x07, 0x12, 0x21, 0x4A }, new byte[] { 0x01 }));

            form = new frmCommandDetails(null, Receiver(0x21), 5, true);
            form.Show();
            Ui.Get<ComboBox>(form, "cboElreTraCommand").SelectedIndex = 1;
            // A token that is not hex must give one Error box and keep the form from closing with
            // OK.
            Ui.Get<TextBox>(form, "txtCommand").Text = "40 07 12 21 4G";
            Assert.Equal(new[] { "Error" }, Ui.AnsweringMessageBoxes(() => Ui.Click(form, "btnStore")));
            Assert.NotEqual(DialogResult.OK, form.DialogResult);
        }

        [Fact]
        public void KeyIsLearnedAndCommandsAreReadTestedAndReplacedOnTheBus()
        {
            Connect();
            var learn = new frmKeyAutoRead(Receiver(0x21), 0);
            learn.Show();
            // A key press from 0x21 for remote 0x1C, key 0x0D, with toggle set, must close the
            // learning form with OK and these values.
            bus.Key(0x21, 0x1C, 0x0D, 1);
            Assert.True(Ui.Until(() => learn.DialogResult == DialogResult.OK));
            Assert.Equal(0x0D, learn.keyNumber);
            Assert.Equal(0x1C, learn.remoteAddress);
            Assert.True(learn.toggleBit);

            var reader = new frmElreTraReader(false, true, true, true, true, true);
            reader.Show();
            // While open, the reader is registered as Plant.mon and lists frames from the central
            // unit to output devices. Closing it with OK clears Plant.mon.
            Assert.Same(reader, Plant.mon);
            var frames = Ui.Get<ListBox>(reader, "lstFrames");
            Assert.True(Ui.Until(() => frames.Items.Count > 0, 20));
            Assert.All(frames.Items.Cast<string>(), f => Assert.Matches("^From CENTRAL_UNIT 01 To (BINARY|ANALOG)_OUTPUT", f));
            frames.SelectedIndex = 0;
            Ui.Click(reader, "btnOk");
            Assert.Equal(DialogResult.OK, reader.DialogResult);
            Assert.Equal(0x00, reader.readHeader[4] & 0x0F);
            // The payload length is the low five bits of header byte 1 minus 6, so 0x07 gives one
            // byte.
            Assert.Equal((reader.readHeader[1] & 0x1F) - 6, reader.readPayload.Length);
            Assert.Null(Plant.mon);

            var details = new frmCommandDetails(Light(0, 0x0C), Receiver(0x21), 0, false);
            details.Show();
            // Testing the existing light must send its frame from receiver 21 to device 12.
            // Removing it must switch the form to the wizard panel.
            Ui.Click(details, "btnTestExisting");
            Assert.True(Ui.Until(() => bus.Printed("got    type 08 SHARED_RESOURCES 21 -> BINARY_OUTPUT 12 sub 0 data 02")));
            Ui.Click(details, "btnRemoveExisting");
            Assert.True(Ui.Get<Panel>(details, "pnlWizard").Visible);
        }

        [Fact]
        public void OfflineConfigurationIsSavedEncryptedAndLoadedBack()
        {
            var form = new frmOfflineManagement();
            form.Show();
            Ui.Click(form, "btnNew");
            // Carrier index 2 reads back as carrier 40, and numAddress reads back as the remote
            // address.
            Ui.Get<ComboBox>(form, "cboCarrier").SelectedIndex = 2;
            Ui.Get<NumericUpDown>(form, "numAddress").Value = 0x1A;
            Ui.Get<List<ABIRStoredCommand>>(form, "commands").Add(Light(0, 0x0C));
            string file = Path.GetTempFileName();
            // curfile is set directly so that saving writes to the temp file. One Information box
            // confirms the save, and the header text must not appear in the encrypted file.
            Ui.Set(form, "curfile", file);
            Assert.Equal(new[] { "Information" }, Ui.AnsweringMessageBoxes(() => Ui.Click(form, "btnSave")));
            Assert.DoesNotContain("VALRITO-IR", File.ReadAllText(file));

            devParameters pars;
            List<ABIRStoredCommand> commands;
            Assert.True(savefileManager.stringToConf(savefileManager.loadFile(file), out pars, out commands));
            Assert.Equal(40, pars.carrier);
            Assert.Equal(0x1A, pars.remoteaddress);
            Assert.True(pars.toggle);
            // The test never touched toggle or tolerance, so these values are the ones btnNew
            // left.
            Assert.Equal(ABIRTolerance.MEDIUM, pars.tolerance);
            var cmd = Assert.Single(commands);
            Assert.Equal(0x0C, cmd.keyCode);
            Assert.Equal(new byte[] { 0x40, 0x07, 0x12, 0x21, 0x4A }, cmd.ABMessage.ABMEssageHeader);
            Assert.Equal(new byte[] { 0x02 }, cmd.ABMessage.ABMEssageData);
        }

        [Fact]
        public void SirFile_ThatIsNotAConfigurationIsRefused()
        {
            devParameters pars;
            List<ABIRStoredCommand> commands;
            // README.md is not an encrypted file, so loadFile gives null and stringToConf returns
            // false. A properly encrypted text whose P line has only three fields is refused as
            // well, leaving pars null.
            Assert.False(savefileManager.stringToConf(savefileManager.loadFile(Path.Combine(BusStandIn.Root, "README.md")), out pars, out commands));
            string file = Path.GetTempFileName();
            savefileManager.saveFile(file, "VALRITO-IR\nP;1;2\n");
            Assert.False(savefileManager.stringToConf(savefileManager.loadFile(file), out pars, out commands));
            Assert.Null(pars);
        }

        [Fact]
        public void LostBusShowsError9AndClosesTheMainWindow()
        {
            Connect();
            var main = new frmMain();
            main.Show();
            // Killing the script while the main window is open must give exactly one Error box and
            // dispose the window within 40 s.
            var boxes = Ui.AnsweringMessageBoxes(() =>
            {
                bus.Dispose();
                Assert.True(Ui.Until(() => main.IsDisposed, 40));
            });
            Assert.Equal(new[] { "Error" }, boxes);
        }
    }
}
