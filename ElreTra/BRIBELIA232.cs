/*
 * Drives a serial bus link at 4800 baud with odd parity: start opens the port and launches three
 * threads that share this object's state. The COM poller thread waits for CTS to drop, reads each
 * complemented frame, restores the bytes, adds the frame to rxQueue and tracks whether the bus is
 * alive. The RX manager thread drains rxQueue into analyzeMessage, which checks each frame and
 * raises the matching event. The Timer thread waits for a quiet bus and sends one queued message
 * at a time. The enqueuing methods build frames with MessageBuilder and add them to a priority or
 * normal queue under queuesLock, and Stop sets killThreads so the loops exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO.Ports;

namespace ElreTra
{
    /// <summary>
    /// One pending outgoing frame; sending reads only data and tries, and tries counts how many
    /// times the frame has been retried after a collision.
    /// </summary>
    public class QueueMessage
    {
        public bool isThermoMsg;
        public byte address;
        public byte subbranche;
        public byte[] data;
        public int tries;
    }

    public class BRIBELIA232
    {
        //Queues
        List<QueueMessage> messagesQueue = new List<QueueMessage>();
        /// <summary>
        /// sendFirstInQueue always empties this list before it takes anything from messagesQueue.
        /// </summary>
        List<QueueMessage> prioMessagesQueue = new List<QueueMessage>();
        /// <summary>
        /// Holds complete frames with their bytes restored. The COM poller adds them and the RX
        /// manager removes them in FIFO order, and both sides lock this list itself rather than
        /// queuesLock.
        /// </summary>
        List<byte[]> rxQueue = new List<byte[]>();
        object queuesLock = new object(); //messagesQueue e prioMessagesQueue: scritte da piu' thread, svuotate dal Timer
        /// <summary>
        /// Counts consecutive exceptions in pollComPort. It goes back to 0 after each frame is
        /// stored, and at 3 the poller marks the bus disconnected and stops.
        /// </summary>
        private int tries = 0;

        //Public Variables
        bool _busConnected = true;
        bool _sleepEngaged = false;
        public bool inited = false;
        private bool killThreads = false;
        private int timerTicks = 0;
        SerialPort port;
        /// <summary>
        /// Set each time CTS drops; pollComPort checks it against 20 s and 30 s limits.
        /// </summary>
        DateTime lastSeen = DateTime.Now;
        public bool thermosInit = false;
        /// <summary>
        /// SearchABIR checks this before each address, so setting it true ends a running sweep.
        /// </summary>
        public bool stopSearch = false;
        /// <summary>
        /// Static, so the setting applies to every instance; analyzeMessage reads it for frame type
        /// 0x0A.
        /// </summary>
        static bool relayFrameProgrammazione;

        /// <summary>
        /// Setting true opens a 3 s window that a background thread then closes. Setting false is
        /// ignored, so only that thread clears the flag. analyzeMessage uses it to raise
        /// engagedReceived at most once per window.
        /// </summary>
        bool sleepengaged 
        { 
            get 
            { 
                return _sleepEngaged; 
            } 
            set 
            { 
                if(value == true)
                {
                    _sleepEngaged = true;
                    Thread sleepengagement = new Thread(delegate() { Thread.Sleep(3000); _sleepEngaged = false; });
                    sleepengagement.Start();
                }
            } 
        }

        //Event management
        public event msgEventHandler msgReceived;
        public event msgEventHandler paramsConfirmationReceived;
        public event diagEventHandler diagReceived;
        public event paramsEventHandler parametersReceived;
        public event ackEventHandler ackReceived;
        public event storedEventHandler storedvalsReceived;
        public event engagedEventHandler engagedReceived;
        public event assignedEventHandler assignedReceived;
        public event disconnectedEventHandler busDisconnected;
        /// <summary>
        /// Raises busDisconnected only on a change from true to false, because the comparison runs
        /// before _busConnected is overwritten. Repeated false writes from the poller raise
        /// nothing.
        /// </summary>
        public bool busConnected
        {
            get { return _busConnected; }
            set 
            {
                if (value == false)
                {
                    if (value != busConnected)
                    {
                        if(busDisconnected != null)
                            busDisconnected(this, new EventArgs());
                    }
                }
                _busConnected = value;
            }
        }

        //Thread functions
        public void init(String comPort)
        {
            // Same as calling start directly.
            start(comPort);
        }
        /// <summary>
        /// Closes the existing port object and opens it again with the same settings start uses.
        /// Any exception, including one from a null port, is swallowed, so the caller keeps
        /// running.
        /// </summary>
        public void resetPort()
        {
            try
            {
                if (port.IsOpen)
                    port.Close();

                if (port.IsOpen == false)
                {
                    port.BaudRate = 4800;
                    port.DataBits = 8;
                    port.DtrEnable = true;
                    port.Handshake = Handshake.None;
                    port.Parity = Parity.Odd;
                    port.RtsEnable = true;
                    port.StopBits = StopBits.One;
                    port.Open();
                }
            }
            catch { }

        }
        /// <summary>
        /// Single consumer of rxQueue: it takes the oldest frame under the lock and processes it
        /// outside the lock, so the poller can keep adding. All events from analyzeMessage are
        /// raised on this thread. An exception from a malformed frame is swallowed and the loop
        /// moves on.
        /// </summary>
        private void manageRXQueue()
        {
            while (killThreads == false)
            {
                try
                {
                    // Count is read without the lock; only this thread removes items, so a
                    // non-zero count still holds when the lock is taken.
                    if ((rxQueue != null) && (rxQueue.Count > 0))
                    {
                        byte[] data;
                        lock (rxQueue)
                        {
                            data = rxQueue[0];
                            rxQueue.RemoveAt(0);
                        }
                        if (Plant.mon != null)
                            Plant.mon.receiveMe(data);
                        analyzeMessage(data);
                    }
                    else
                    {
                        // The short sleep keeps the idle loop from spinning a core.
                        Thread.Sleep(2);
                    }
                }
                catch
                { }

            }
        }
        /// <summary>
        /// Parity is set to Odd before Open, replacing the Even passed to the constructor and
        /// matching resetPort. If Open throws, inited stays false and no thread starts. Otherwise
        /// all three threads share killThreads and the port.
        /// </summary>
        public void start(String comName)
        {
            killThreads = false;
            port = new SerialPort(comName, 4800, Parity.Even, 8, StopBits.One);

            try
            {
                port.BaudRate = 4800;
                port.DataBits = 8;
                port.DtrEnable = true;
                port.Handshake = Handshake.None;
                port.Parity = Parity.Odd;
                port.RtsEnable = true;
                port.StopBits = StopBits.One;
                port.Open();
                inited = true;

                Thread readingThread = new Thread(manageRXQueue);
                readingThread.Name = "RX manager";
                readingThread.Start();
                
                Thread writingThread = new Thread(pollComPort);
                writingThread.Name = "COM poller";
                writingThread.Start();

               Thread queueManager = new Thread(timer);
               // Highest priority helps the 1 ms sleeps in timer follow the CTS line closely.
               queueManager.Priority = ThreadPriority.Highest;
                queueManager.Name = "Timer";
               queueManager.Start();

               // Gives the new threads time to start running before start returns.
               System.Threading.Thread.Sleep(500);
            }
            catch
            {
                inited = false;
            }
        }
        /// <summary>
        /// Each loop checks killThreads on its next pass and exits. The port is closed and set to
        /// null only if it was open, so an already closed port object is kept. inited becomes false
        /// in every case.
        /// </summary>
        public void Stop()
        {
            killThreads = true;
            if (port != null)
            {
                if (port.IsOpen == true)
                {
                    port.Close();
                    port = null;
                }
            }

            inited = false;
        }


        //*-----------------------------------
        //Queue management
        //*-----------------------------------

        public void enQueueDelayed(byte[] data, int msRitardo, bool prio)
        {
            // Each delayed enqueue gets its own thread, which sleeps for the delay and then adds
            // the message. The three values travel in an object array that enQueueTh reads back by
            // index.
            Thread ThForDelay = new Thread(enQueueTh);
            object[] param = new object[3];
            param[0] = data;
            param[1] = msRitardo;
            param[2] = prio;
            ThForDelay.Start(param);
        }
        private void enQueueTh(object dati)
        {
            object[] param = (object[])dati;
            int ritardo = (int)param[1];
            byte[] data = (byte[])param[0];
            bool prio = (bool)param[2];
            
            Thread.Sleep(ritardo);
            // Only data and tries are set here; the thermo and address fields keep their defaults.
            QueueMessage msg = new QueueMessage();
            msg.tries = 0;
            msg.data = data;
            lock (queuesLock)
            {
                if (prio == true)
                    prioMessagesQueue.Add(msg);
                else
                    messagesQueue.Add(msg);
            }
        }
        /// <summary>
        /// Appends a message with zero tries under queuesLock for the Timer thread to send. While
        /// the bus is marked disconnected, timer empties the queues, so anything added then is
        /// dropped.
        /// </summary>
        public void enQueue(byte[] data, bool prio, bool thermomsg = false, byte add = 0, byte subbranch = 0)
        {
            QueueMessage msg = new QueueMessage();
            msg.tries = 0;
            msg.data = data;
            msg.isThermoMsg = thermomsg;
            msg.address = add;
            msg.subbranche = subbranch;
            lock (queuesLock)
            {
                if (prio == true)
                    prioMessagesQueue.Add(msg);
                else
                    messagesQueue.Add(msg);
            }
        }
        /// <summary>
        /// When the bus is marked connected, this queues the frame normally. Otherwise, since timer
        /// is flushing the queues, it writes the frame straight to the port one byte at a time.
        /// Writing stops early if DtrEnable reads false.
        /// </summary>
        public void ForceEnQueue(byte[] data, bool prio)
        {
            if (_busConnected == true)
            {
                QueueMessage msg = new QueueMessage();
                msg.tries = 0;
                msg.data = data;
                lock (queuesLock)
                {
                    if (prio == true)
                        prioMessagesQueue.Add(msg);
                    else
                        messagesQueue.Add(msg);
                }
            }
            else
            {
                // DTR is dropped and raised and pending output is discarded before writing, as
                // sendFirstInQueue does when DSR is low.
                port.DtrEnable = false;
                port.DtrEnable = true;
                port.DiscardOutBuffer();
                for (int i = 0; i < data.Length; i++)
                {
                    port.Write(data, i, 1);
                    if (port.DtrEnable == false)
                        return;
                }
            }

        }

        /// <summary>
        /// Sender loop. While connected, it waits for CTS to be held, then for about 30 consecutive
        /// 1 ms checks with CTS still held, and then sends one message. While disconnected, it
        /// empties both queues every 500 ms, so nothing queued during an outage is sent later.
        /// </summary>
        void timer()
        {
            
            while (killThreads == false)
            {
                try
                {
                    if (_busConnected == true)
                    {
                        // Waits until CTS is held. The other conditions let the wait end on a
                        // disconnect, a shutdown or a closed port.
                        while (port != null && port.IsOpen == true && port.CtsHolding == false && _busConnected == true && killThreads == false)
                        {
                            System.Threading.Thread.Sleep(1);
                        }
                        if (killThreads == true)
                            break;
                        // Idle check: any pass with CTS released resets the counter, so the loop
                        // ends only after about 30 unbroken ms with CTS held. Example: if CTS
                        // drops at i=20, i is set to 0, becomes 1 on the next pass, and counting
                        // starts again.
                        for (int i = 0; i < 30 && killThreads == false && port != null && port.IsOpen == true && _busConnected == true; i++)
                        {
                            if (port.CtsHolding == false)
                                i = 0;
                            System.Threading.Thread.Sleep(1);
                        }
                        if (killThreads == true)
                            break;
                        // Counts are read here without queuesLock; sendFirstInQueue checks again
                        // under the lock and returns if both lists are empty.
                        if (port != null && port.IsOpen == true && port.CtsHolding == true && _busConnected == true && killThreads == false && (messagesQueue.Count > 0 || (prioMessagesQueue.Count > 0 && killThreads == false)))
                        {
                            try
                            {
                                sendFirstInQueue();
                                timerTicks = 0;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // Outage flush: both lists are emptied under the same lock the enqueuers
                        // use.
                        lock (queuesLock)
                        {
                            while (messagesQueue.Count > 0)
                            {
                                messagesQueue.RemoveAt(0);
                            }
                            while (prioMessagesQueue.Count > 0)
                            {
                                prioMessagesQueue.RemoveAt(0);
                            }
                        }
                        Thread.Sleep(500);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Takes the head of the priority list, or of the normal list if the priority list is
        /// empty, under queuesLock. It then writes the frame with the lock released, so enqueuers
        /// are not held up by the serial write. queue records which list the message came from, so
        /// a retry goes back to the front of that same list.
        /// </summary>
        private void sendFirstInQueue()
        {
            QueueMessage msg = new QueueMessage();
            List<QueueMessage> queue = messagesQueue;
            lock (queuesLock)
            {
                if (prioMessagesQueue.Count > 0)
                {
                    // Null entries at the head of each list are dropped before a message is
                    // picked.
                    while (prioMessagesQueue[0] == null)
                        prioMessagesQueue.RemoveAt(0);
                }

                if (messagesQueue.Count > 0)
                {
                    while (messagesQueue[0] == null)
                        messagesQueue.RemoveAt(0);


                }
                if (prioMessagesQueue.Count > 0)
                {
                    if (prioMessagesQueue.Count > 0)
                    {
                        msg = prioMessagesQueue[0];
                        prioMessagesQueue.RemoveAt(0);
                        queue = prioMessagesQueue;
                    }
                }
                else if (messagesQueue.Count > 0)
                {
                    if (messagesQueue.Count > 0)
                    {
                        msg = messagesQueue[0];
                        messagesQueue.RemoveAt(0);
                    }
                }
                else
                {
                    return;
                }
            }



            // With DSR not held, DTR is pulsed low then high before writing; with DSR held, the
            // lines are left as they are.
            if (port.DsrHolding)
            {

            }
            else
            {
                port.DtrEnable = false;
                port.DtrEnable = true;
            }
            port.DiscardOutBuffer();
            bool collision = true; //una scrittura fallita si ritenta come una collisione
            try
            {
                port.Write(msg.data, 0, msg.data.Length);
                // A held DSR after the write counts as success. A released DSR is logged as a
                // collision and retried.
                collision = !port.DsrHolding;
            }
            catch
            {
            }

            if (collision == false)
                return;

            if (Plant.mon != null)
                Plant.mon.debugLog("collision @ " + DateTime.Now.ToString("HH:mm:ss:ffff"));
            // A failed message goes back to the front with tries incremented while tries is below
            // 3, so it is written at most four times. Example: tries 0, 1 and 2 are requeued as 1,
            // 2 and 3, and at 3 the message is dropped.
            if (msg.tries < 3)
            {
                msg.tries++;
                lock (queuesLock)
                    queue.Insert(0, msg);
            }
        }

        void sendQueue()
        {
            while (killThreads == false)
            {
                int uBUSRisW = 20;

                try
                {
                    if (messagesQueue.Count > 0)
                    {

                        if (timerTicks >= uBUSRisW)
                        {
                            port.DtrEnable = false;
                            port.DtrEnable = true;
                            port.DiscardOutBuffer();
                            bool collision = false;
                            QueueMessage msg = messagesQueue[0];
                            
                            for (int i = 0; i < msg.data.Length; i++)
                            {
                                port.Write(msg.data, i, 1);
                                if (port.DtrEnable == false)
                                {
                                    collision = true;
                                    break;
                                }

                            }
                            if (collision == false)
                            {
                                messagesQueue.RemoveAt(0);
                            }
                            else
                            {
                                //collision
                                if (Plant.mon != null)
                                    Plant.mon.debugLog("collision @ "+DateTime.Now.ToString("HH:mm:ss:ffff"));
                                if (msg.tries < 3)
                                {
                                    msg.tries++;
                                }
                                else
                                {
                                    messagesQueue.RemoveAt(0);
                                }
                            }
                        }
                        else
                        {
                            Thread.Sleep(uBUSRisW - timerTicks);
                            if (timerTicks < uBUSRisW)
                            {
                                if ((messagesQueue != null) && (messagesQueue.Count > 0))
                                {
                                    QueueMessage msg = messagesQueue[0];
                                    if (msg.tries < 3)
                                    {
                                        msg.tries++;
                                    }
                                    else
                                    {
                                        messagesQueue.RemoveAt(0);
                                    }
                                }
                            }
                        }

                    }
                }
                catch
                {
                    timerTicks = 0;
                }
            }

        }
        #region Enqueing functions
        /// <summary>
        /// Both forms go to the priority queue as PRIVATE_MAIL_SYSTEM frames for the given address.
        /// Without a binding, only an 8-byte body with its first two bytes set is sent. With a
        /// binding, byte 1 packs the binding into its top two bits and the slot index below them.
        /// Example: binding 2 and slot 5 give 0x80 | 0x05 = 0x85, so the slot index must stay under
        /// 64.
        /// </summary>
        public void writeStoredCommand(byte line, byte branch, byte subbranch, byte address, ABIRStoredCommand cmd)
        {
            if (cmd.binding == ABIRCommandBinding.NO_BINDING)
            {
                byte[] abm = new byte[8];
                abm[0] = 29;
                abm[1] = cmd.slotIndex;
                enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, abm, 1, address, line, branch, subbranch, ABMessageType.PRIVATE_MAIL_SYSTEM, true), true);
            }
            else
            {
                byte[] abm = new byte[8 + cmd.ABMessage.ABMEssageData.Length];
				abm[0] = 29;
				abm[1] = (byte)((byte)cmd.binding << 6);
				abm[1] |= cmd.slotIndex;
				abm[2] = cmd.keyCode;
                // The stored header is copied from offset 3 and the stored data from offset 8,
                // right after the key code in byte 2.
                cmd.ABMessage.ABMEssageHeader.CopyTo(abm, 3);
                // With empty data, the body is just the 8 leading bytes.
                if(cmd.ABMessage.ABMEssageData.Length > 0)
                    cmd.ABMessage.ABMEssageData.CopyTo(abm, 8);
		
		
                enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, abm, 1, address, line, branch, subbranch, ABMessageType.PRIVATE_MAIL_SYSTEM, true), true);
			}
        }
        /// <summary>
        /// Queues with priority a two-byte private mail body: 28 followed by the slot index.
        /// </summary>
        public void readStoredCommand(byte line, byte branch, byte subbranch, byte address, byte index)
        {
            enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, new byte[] { 28, index }, 1, address, line, branch, subbranch, ABMessageType.PRIVATE_MAIL_SYSTEM, true), true);
        }
        public void readAssigned(byte line, byte branch, byte subbranch, byte address)
        {
            enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, new byte[] { 0x01 }, 1, address, line, branch, subbranch, ABMessageType.STATUS_REPORT, true), true);
        }
        /// <summary>
        /// Sweeps addresses 0 to 239 on the caller's thread, queuing one PARAMETERS frame per
        /// address every 50 ms, so a full sweep blocks for about 12 s. analyzeMessage queues this
        /// same body to any shared-resources source that sends frame type 3 with a payload length
        /// other than 2.
        /// </summary>
        public void SearchABIR(byte line, byte branch, byte subbranch)
        {
            for (byte i = 0; i < 240; i++)
            {
                if(stopSearch == true)
                    return;
                enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, new byte[] { 0x89, 0x11 }, 1, i, line, branch, subbranch, ABMessageType.PARAMETERS, true), true);
                Thread.Sleep(50);
            }
        }
        /// <summary>
        /// Sends one status request to address 255 instead of a sweep through each address.
        /// </summary>
        public void searchABIr(byte line, byte branch, byte subbranch)
        {
            enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, new byte[] { 0x01 }, 1, 255, line, branch, subbranch, ABMessageType.STATUS_REPORT, true), true);
        }
        /// <summary>
        /// Fills a fixed 12-byte template: the new address at index 6, the remote address at 8, the
        /// carrier at 9, toggle as 1 or 0 at 10 and the tolerance at 11. The other bytes stay as
        /// written, and the frame goes with priority to the device's current address.
        /// </summary>
        public void writeParameters(byte line, byte branch, byte subbranch, byte address, byte carrier, byte remoteAddress, byte newAddress, bool toggle, byte tolerance)
        {
            byte istal = 0;
            if(toggle==true)
                istal = 1;
            byte[] abm = new byte[] { 0x99, 0x00, 29, 1, 0x01, 0x04, 0x00, 0x01, 0, 0x00, 0x00, 0x00 };
            abm[6] = newAddress;
            abm[8] = remoteAddress;
            abm[9] = carrier;
            abm[10] = istal;
            abm[11] = tolerance;
            enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, abm, 1, address, line, branch, subbranch, ABMessageType.PARAMETERS, true), true);
        }
        #endregion
        /// <summary>
        /// The low five bits of byte 1 give the frame length minus one. A longer buffer is cut into
        /// consecutive frames, each sized by its own byte 1, and each is analysed recursively; a
        /// piece that does not fit in what is left is dropped along with the rest. Example: 20
        /// bytes with byte 1 = 0x0B give a 12-byte frame, and the remaining 8 bytes set the next
        /// size from their own byte 1.
        /// </summary>
        private void analyzeMessage(byte[] data)
        {
            if (data.Length > (data[1] & 0x1F) + 1)
            {
                if (Plant.mon != null)
                    Plant.mon.debugLog("Message longer than expected, trying multiparse...");
                List<byte> nuovoPacco = new List<byte>();
                foreach (byte bb in data)
                    nuovoPacco.Add(bb);
                while (nuovoPacco.Count > 0)
                {
                    byte[] unPezzo = new byte[(nuovoPacco[1] & 0x1f) + 1];
                    if (nuovoPacco.Count >= unPezzo.Length)
                    {
                        for (int po = 0; po < unPezzo.Length; po++)
                        {
                            unPezzo[po] = nuovoPacco[0];
                            nuovoPacco.RemoveAt(0);
                        }

                        if (Plant.mon != null)
                            Plant.mon.debugLog("Parsing message from multiparse...");
                        analyzeMessage(unPezzo);
                    }
                    else
                    {
                        if (Plant.mon != null)
                            Plant.mon.debugLog("Message truncated in multiparse");
                        break;
                    }
                }
                return;
            }

            // Only frames that pass both MessageBuilder checks are dispatched; the rest are logged
            // in the else branch.
            if ((MessageBuilder.isCRCValid(data) == true) && (MessageBuilder.isAllowed(data) == true))
            {
                // A frame shorter than its length field says is rejected here, after the checks.
                if (data.Length != (data[1] & 0x1F) + 1)
                {
                    if (Plant.mon != null)
                        Plant.mon.debugLog("Message shorter than expected.");
                    return;
                }
                // The top five bits of byte 0 are the frame type, so 0x6B gives 13. The payload
                // starts at byte 5 and is the length field minus 6 bytes long. Example: a length
                // field of 13 means a 14-byte frame with payload in bytes 5 to 11.
                byte frameType = (byte)((data[0] & 0xF8) >> 3);
                short length = (short)((data[1] & 0x1F) - 6);
                List<Byte> dataList = new List<byte>();
                for (int i = 0; i < length; i++)
                {
                    dataList.Add(data[5 + i]);
                }
                
                // Byte 4 holds the destination type in its high nibble and the source type in its
                // low nibble; byte 3 is the source address.
                ABDeviceType dstType = (ABDeviceType)((data[4] & 0xF0) >> 4);
                ABDeviceType srcType = (ABDeviceType)(data[4] & 0x0F);
                #region split messages
                byte srcAdd = data[3];
                // Every valid frame raises msgReceived first, before any type-specific event
                // below.
                if (msgReceived != null)
                    msgReceived(this, new MsgEventArgs(data[3], srcType, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), data[2], dstType, length, frameType, dataList.ToArray()));
                if (srcType == ABDeviceType.SHARED_RESOURCES)
                {
                    if(frameType == 3 && dstType == ABDeviceType.CENTRAL_UNIT && length == 2 )
                    {//message response to init message
                        if(diagReceived != null)
                            diagReceived(this, new MsgEventArgs(data[3], srcType, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), data[2], dstType, length, frameType, dataList.ToArray()));
                    }
                    else if (frameType == 3 && dstType == ABDeviceType.CENTRAL_UNIT)
                    {
                        //found unit
                        Thread nuovoTh = new Thread(delegate() { enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, new byte[] { 0x89, 0x11 }, 1, srcAdd, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), ABMessageType.PARAMETERS, true), true); });
                        // The follow-up PARAMETERS frame, the same body SearchABIR sends, is
                        // queued for the source address from a separate thread rather than from
                        // the RX manager.
                        nuovoTh.Start();
                    }
                    else if (frameType == 13 && dstType == ABDeviceType.CENTRAL_UNIT && length == 12)
                    {
                        if (parametersReceived != null)
                            parametersReceived(this, new ParamsMsgEventArgs(data[3], srcType, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), data[2], dstType, length, frameType, dataList.ToArray()));
                        
                    }
                    else if (frameType == 0x0f && dstType == ABDeviceType.CENTRAL_UNIT)
                    {
                        // An ack is a 5-byte payload starting with 0x3d, and payloads of 8 to 25
                        // bytes are stored values. Other lengths raise only msgReceived.
                        if (length == 5 && dataList[0] == 0x3d)
                        {
                            if (ackReceived != null)
                                ackReceived(this, new MsgEventArgs(data[3], srcType, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), data[2], dstType, length, frameType, dataList.ToArray()));
                        }
                        else if (length > 7 && length < 26)
                        {
                            if (storedvalsReceived != null)
                                storedvalsReceived(this, new storedMsgEventArgs(data[3], srcType, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), data[2], dstType, length, frameType, dataList.ToArray()));
                        }
                    }
                    else if (frameType == 0x08 && dstType == ABDeviceType.CENTRAL_UNIT && length == 4)
                    {
                        if (engagedReceived != null)
                        {
                            // Throttled by sleepengaged: the first engaged frame opens a 3 s
                            // window, and later ones inside it are dropped.
                            if (_sleepEngaged == false)
                            {
                                sleepengaged = true;
                                engagedReceived(this, new EngagedMsgEventArgs(data[3], srcType, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), data[2], dstType, length, frameType, dataList.ToArray()));

                            }
                        }

                    }
                    else if (frameType == 0x0A && dstType == ABDeviceType.CENTRAL_UNIT && length == 9)
                    {
                        // With the static relay flag off, the frame is reported as an assignment.
                        // With it on, a reply body of 0x89 0x10 is queued back to the source
                        // address instead, and no event is raised.
                        if (relayFrameProgrammazione == false)
                        {
                            if (assignedReceived != null)
                                assignedReceived(this, new AssignedMsgEventArgs(data[3], srcType, getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), data[2], dstType, length, frameType, dataList.ToArray()));
                            
                        }
                        else
                        {
                            //device ack, reply, relaying when commissioning frame
                            Thread nuovoTh = new Thread(delegate() { enQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, new byte[] { 0x89, 0x10 }, 1, data[3], getLineFromHeader(data), getBranchFromHeader(data), getSubBranchFromHeader(data), ABMessageType.PARAMETERS, true), true); });
                            nuovoTh.Start();
                        }
                    }
                }
                #endregion
            }
            else
            {//invalid message
                // The whole frame is logged as hex, then the CRC is checked again to tell which of
                // the two checks failed.
                if (Plant.mon != null)
                {
                    string bbb = "";
                    foreach(byte bb in data)
                        bbb += bb.ToString("X2") + " ";
                    Plant.mon.debugLog("Message failed validity check. " + bbb);
                    if (MessageBuilder.isCRCValid(data) == false)
                        Plant.mon.debugLog("Wrong crc.");
                    else
                        Plant.mon.debugLog("Message type unallowed.");
                }
            }
        }
        
        

        private byte getLineFromHeader(byte[] data)
        {
            return 0;
        }
        private byte getBranchFromHeader(byte[] data)
        {
            return 0;
        }
        /// <summary>
        /// Bit 5 of byte 1 marks a sub-branch. When it is set, the low three bits of byte 0 plus
        /// one give a value from 1 to 8 (byte 0 = 0x1B gives 4); otherwise the result is 0.
        /// </summary>
        private byte getSubBranchFromHeader(byte[] data)
        {
            byte present = (byte)((data[1] & 0x20) >> 5);
            if (present == 1)
                return (byte)((data[0] & 0x7) + 1);
            return 0;
        }
        /// <summary>
        /// Receiver and bus watchdog. CTS held means an idle line, and its input is discarded. CTS
        /// released marks the start of a frame, which is read, complemented byte by byte and added
        /// to rxQueue. lastSeen is refreshed at each frame start and drives the 20 s probe and 30 s
        /// disconnect rules.
        /// </summary>
        private void pollComPort()
        {
            // While true, dia stops the 20 s probe from being sent again.
            bool dia = false;
            while (killThreads == false)
            {
                try
                {
                    // After 30 s of silence the bus is marked disconnected and dia is cleared.
                    // From then on the probe below goes out on every pass, about once a second
                    // while disconnected.
                    if (lastSeen < DateTime.Now.AddSeconds(-30))
                    {
                        busConnected = false;
                        dia = false;
                        if (Plant.mon != null)
                            Plant.mon.debugLog("Bus is disconnected.");
                    }
                    if ((lastSeen < DateTime.Now.AddSeconds(-20)) && dia == false)
                    {
                        dia = true;
                        // The probe frame goes to the central unit; ForceEnQueue writes it
                        // straight to the port when the bus is already marked disconnected.
                        ForceEnQueue(MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.CENTRAL_UNIT, new byte[] { }, 1, 1, 0, 0, 0, ABMessageType.ACKNOWLEDGEMENT, true), true);
                    }
                    #region ReadStream
                    
                    if (port.CtsHolding)
                    {
                        //LETTURA NON SINCRONIZZATA
                        //Mi eliminavano i messaggi
                       port.DiscardInBuffer();
                    }
                    if (port.CtsHolding == false)
                    {
                        int giri = 0;
                        // Yields with Sleep(0) until CTS is released, giving up after 100000
                        // passes; hitting the limit leaves lastSeen unchanged.
                        while (port != null && port.IsOpen == true && port.CtsHolding == false && killThreads == false && giri < 100000)
                        {
                            giri++;
                            System.Threading.Thread.Sleep(0);
                        }
                        // A closed or null port, as left by Stop, ends this thread.
                        if (port == null || port.IsOpen == false || killThreads == true)
                            break;
                        if (giri != 100000)
                        {
                            lastSeen = DateTime.Now;
                            busConnected = true;
                            dia = false;

                            DateTime scadenza = DateTime.Now.AddMilliseconds(500); //frame troncato o byte persi: non si aspetta per sempre
                            // Both leading bytes must arrive within 500 ms of CTS being released,
                            // or the exception path resets the port.
                            while (port.BytesToRead < 2 && killThreads == false && DateTime.Now < scadenza)
                            {
                                System.Threading.Thread.Sleep(0);
                            }
                            if (killThreads == true)
                                break;
                            if (port.BytesToRead < 2)
                                throw new Exception();

                            byte prior = (byte)port.ReadByte();
                            byte lung = (byte)port.ReadByte();
                            // Bytes arrive complemented, so the length byte is inverted before
                            // masking. Example: raw 0xF2 inverts to 0x0D, which gives 13 and a
                            // frame length of 14, so 12 more bytes are awaited under the same
                            // deadline.
                            int length = ((~lung) & 0x1F) + 1;
                            while (port.BytesToRead < (length - 2) && killThreads == false && DateTime.Now < scadenza)
                            {
                                System.Threading.Thread.Sleep(0);
                            }
                            // Frames of 5 bytes or fewer are rejected, as are frames whose
                            // remaining bytes miss the deadline.
                            if (port.BytesToRead >= length - 2 && length > 5)
                            {
                                byte[] data = new byte[length];
                                data[0] = (byte)(~prior);
                                data[1] = (byte)(~lung);
                                for (int i = 2; i < length; i++)
                                {
                                    data[i] = (byte)(~port.ReadByte());
                                }


                                lock (rxQueue)
                                    rxQueue.Add(data);
                                tries = 0;
                            }
                            else
                            {
                                throw new Exception();
                            }

                        }
                    }
                    else
                    {
                        if (port.CtsHolding == true)
                            port.DiscardInBuffer();
                    }
                    #endregion
                    // Polls every 2 ms while connected and once a second otherwise.
                    if (_busConnected == true)
                        Thread.Sleep(2);
                    else
                        Thread.Sleep(1000);
                }
                catch (Exception ex)
                {
                    // Counts consecutive failures. On the third one the bus is marked disconnected
                    // and this loop exits, so this thread ends while the other two keep running.
                    tries ++;
                    if(killThreads == true)
                        break;
                    if (Plant.mon != null)
                        Plant.mon.log("exception caught: " + ex.Message);
                    if (tries == 3)
                    {
                        tries = 0;
                        busConnected = false;
                        break;
                    }
                    // Below three failures, resetPort is called on Plant.ab and polling resumes
                    // after 300 ms.
                    Plant.ab.resetPort();
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// Impostare questo valore a true CAUSA UN COMPORTAMENTO DEL BUS ANOMALO.
        /// </summary>
        public static void setRelayFrameProgrammazione(bool value)
        {
            // This is a static field, so the change affects every instance at once.
            relayFrameProgrammazione = value;
        }
    }
}
