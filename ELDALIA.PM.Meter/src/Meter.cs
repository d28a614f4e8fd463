/*
 * Drives a postage meter over a serial port or a USB device through a Transceiver and keeps three
 * sets of register values: `meter` holds what the meter last reported, `local` holds the PC's own
 * copy, and `batch` holds a snapshot taken when a batch opens. Most calls follow one pattern:
 * clear a field to a sentinel, send a prebuilt MeterCommand, then read the field that SetValue
 * fills in when the matching response arrives and its ManualResetEvent is signalled. A MeterState
 * value built from flags guards most calls through StateMustBe. Before postage is staged or a
 * batch opens, CompareRegisters checks `local` against `meter` and adds the Discrepant flag when
 * they differ. Initialize must accept a key before OpenSerial or OpenUSB will proceed.
 * Port-to-serial-number associations and `local` are saved as XML in machine isolated storage,
 * with a SHA-1 hash of the register values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using System.Security.Cryptography;

using Microsoft.Win32;

namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Summary description for Meter. Because this class supports COM interop it must adhere to the following rules:
    /// 1)Expose only these properties, methods and events used by a COM client.
    /// 2)Do not use Friend or Shared: Because Friend types are not visible to COM, they are syntactically illegal in a class designed to be visible to COM.
    /// 3)Expose static members as instance members: COM clients must activate a class in order to access its members, but activating a class containing shared members has no meaning to COM, which can easily lead to misuse.
    /// 4)Do not use overloading: Overloading methods is not COM-compatible because all COM methods have a unique dispid (identifier) and name.
    /// 5)Expose abstract classes as Interfaces: Currently, the most foolproof technique for making sure all types are invisible to COM is the use of attributes in your .Net type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Meter : IMeter, IDisposable
    {
        /// <summary>
        /// Identifies which accepted client called Initialize. It stays Invalid (0) until a key
        /// matches, and InitializeClient refuses to open a connection while it is Invalid.
        /// </summary>
        [Flags]
        private enum LicensedClients
        {
            Invalid				= 0,
            SendSuiteShipping5 = 1,
            Ascent7_3 = 2,
            SendSuiteDesktop0 = 3,
        };
        #region Variables
        [NonSerialized]
        public SetPropertyRequestEventHandler SetProperty;

        /// <summary>
        /// Specifies how many milliseconds to wait before retrying upon a communication failure.
        /// </summary>
        const int retryTime = 500;

        // used as a communication conduit between the PC and the meter.
        private Transceiver transceiver;

        // used to keep track of the PC and the meter's values.
        protected MeterValues meter;
        /// <summary>
        /// The PC's own copy of the registers. It is loaded from isolated storage by serial number,
        /// advanced by each postage response that follows a trip, and saved by
        /// PersistMeterProperties. The public register properties read from here, not from `meter`.
        /// </summary>
        protected MeterValues local;
        /// <summary>
        /// Holds the meter's ascending register, piece count and control sum as captured by
        /// OpenBatch. CloseBatch subtracts these from the values it reads at close to get the batch
        /// totals.
        /// </summary>
        protected MeterValues batch;

        // tracks the client's virtual association to a physical meter.
        [NonSerialized]
        private MeterAssociation meterAssociation;

        // used to keep track of the port and association information.
        [NonSerialized]
        private Dictionary<string, MeterAssociation> repository = new Dictionary<string, MeterAssociation>();

        // denotes the client's authenticity.
        LicensedClients client;

		// used to log all communication with meter.
		private Tracer tracer;

        // denotes the port used to communicate to the meter.
        private string portName = string.Empty;

        // used to keep track of the meter's mode.
        protected MeterState meterState = MeterState.Closed;

        // used to update the registers when the postage response follows a trip.
        bool waitingForPostage = false;

        // used to wait for various asynchronous events to occur.
        System.Threading.ManualResetEvent waitForStatus = null;
        /// <summary>
        /// Each request command below is built in CreateCommands together with the event beside it.
        /// SetValue signals that event when the matching response arrives and stores the response
        /// value in a field, which the request method then reads.
        /// </summary>
        MeterCommand requestStatusCommand;

        System.Threading.ManualResetEvent waitForAscendingRegister = null;
        MeterCommand requestAscendingRegisterCommand;

        System.Threading.ManualResetEvent waitForDescendingRegister = null;
        MeterCommand requestDescendingRegisterCommand;

        System.Threading.ManualResetEvent waitForControlSum = null;
        MeterCommand requestControlSumCommand;

        System.Threading.ManualResetEvent waitForPieceCount = null;
        MeterCommand requestPieceCountCommand;

        System.Threading.ManualResetEvent waitForSerialNumber = null;
        MeterCommand requestSerialNumberCommand;

        System.Threading.ManualResetEvent waitForPCN = null;
        MeterCommand requestPCNCommand;

        /// <summary>
        /// Signalled by the MeterEnabled setter when a status shows the meter enabled. The enable
        /// command itself is paired with waitForStatus.
        /// </summary>
        System.Threading.ManualResetEvent waitForEnableMeter = null;
        MeterCommand enableMeterCommand;

        System.Threading.ManualResetEvent waitForDisableMeter = null;
        MeterCommand disableMeterCommand;

        System.Threading.ManualResetEvent waitForStagePostage = null;
        MeterCommand stagePostageCommand;

        /// <summary>
        /// Shared by the postage request and the trip command, because a trip is answered through
        /// the same postage response that SetValue handles.
        /// </summary>
        System.Threading.ManualResetEvent waitForPostage = null;
        MeterCommand requestPostageCommand;

        MeterCommand tripMeterCommand;

        MeterCommand resetBatchRegistersCommand;

        System.Threading.ManualResetEvent waitForBatchCount = null;
        MeterCommand requestBatchCountCommand;

        System.Threading.ManualResetEvent waitForBatchPostage = null;
        MeterCommand requestBatchPostageCommand;

        System.Threading.ManualResetEvent waitForSoftwareVersion = null;
        MeterCommand requestSoftwareVersionCommand;

        MeterCommand enterServiceModeCommand;

        MeterCommand exitServiceModeCommand;

        System.Threading.ManualResetEvent waitForMeterCapabilities = null;
        MeterCommand requestMeterCapabilitiesCommand;

        System.Threading.ManualResetEvent waitForHighLockValue = null;
        MeterCommand requestHighLockValueCommand;

        System.Threading.ManualResetEvent waitForUnsolicitedMessageCapability = null;
        MeterCommand setUnsolicitedMessageCapabilityCommand;

        MeterCommand enableKeyboardCommand;
        MeterCommand disableKeyboardCommand;

        System.Threading.ManualResetEvent waitForMeterParameterization = null;
        MeterCommand requestMeterParameterizationCommand;

        System.Threading.ManualResetEvent waitForParameter = null;
        MeterCommand requestMeterBasePCNCommand;

        // used to track the assembly version.
        Version assemblyVersion;

        // remembers the enable meter desires of the client.
        bool enableDesired = false;

        // used to keep track of the postage value in the meter.
        decimal postage = 0;

        // used to track the postage discrepancy if one occurs.
        protected decimal discrepancy = 0;

        // used to keep track of the high lock value.
        protected decimal highLockValue = 0;

        // denotes whether the meter is enabled to print postage.
        protected bool meterEnabled = false;

        // used to persist the low postage condition.
        bool postageLow = false;

        // used to persist the batch meter value.
        int batchCount = 0;

        // used to persist the batch postage value.
        decimal batchPostage = 0;

        // used to persist the meter status.
        Status status = null;
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Leaves the object Closed with only the tracer created. Initialize and then OpenSerial or
        /// OpenUSB must follow before any meter command can be sent, because the transceiver,
        /// events and commands do not exist until one of those runs.
        /// </summary>
        public Meter()
        {
            tracer = new Tracer();
            meterState = MeterState.Closed;
        }

        /// <summary>
        /// Opens the serial port straight away by calling OpenSerial with the given port name and
        /// baud rate.
        /// </summary>
        public Meter(string portName, int baudRate)
        {
            tracer = new Tracer();
            meterState = MeterState.Closed;
            OpenSerial(portName, baudRate);
        }
        #endregion Constructors

        #region Open/Close/Dispose USB/Serial methods
        /// <summary>
        /// Reads the executing assembly's version into assemblyVersion and writes it to the trace.
        /// Both open paths call this right after confirming the state is Closed.
        /// </summary>
        private void Open()
        {
            assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            tracer.WriteLine(string.Format("SMI Version={0}{1}{1}", AssemblyVersion, Environment.NewLine));
        }

        public bool OpenUSB(string deviceName)
        {
            // The sequence must start in Closed. It builds the transceiver, then the events, then
            // the commands. It loads saved properties and establishes status before the first
            // state-checked commands run.
            tracer.StartSequence("Beginning the USB Initialization Sequence");

            try
            {
                StateMustBe(MeterState.Closed);
                Open();
                deviceName = "\\\\.\\DM150USBDevice";
                // The transceiver receives this instance along with the tracer and the device
                // path.
                transceiver = new Transceiver(this, tracer, deviceName);
                InitializeClient();
                // CreateEvents must run before CreateCommands, because each command is built with
                // a reference to its event. Reversing the two would give every command a null
                // event.
                CreateEvents();
                CreateCommands(transceiver);
                // The fixed text "USB" is the key under which this meter's association is stored
                // in and looked up from the repository.
                portName = "USB";
                // get a list of meters that had already been connected.
                FetchMeterProperties(portName);
                try
                {
                    // After a one-second pause the status is requested. If that attempt throws,
                    // the catch asks once more, and the finally block asks again in either case. A
                    // clean first attempt therefore gives two status requests and a failed one
                    // gives three. The state becomes Normal as soon as a request returns without
                    // throwing.
                    Thread.Sleep(1000);
                    // get the meter status. a new meter comes with enable flag reset.
                    RequestStatus();
                    meterState = MeterState.Normal;
                }
                catch
                {
                    RequestStatus();
                    meterState = MeterState.Normal;
                }
                finally
                {
                    RequestStatus();
                }
                // These calls come after the state becomes Normal because
                // SetUnsolicitedMessageCapability requires Normal or Discrepant. RequestPCN must
                // run before RequestMeterParameterizations, because SetValue picks the
                // firmware-version parsing rule from the prefix of `meter.PCN`.
                SetUnsolicitedMessageCapability();
                RequestPCN();
                RequestMeterParameterizations();
                DisplayRegisterSettings();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
				return true;
            }
            finally
            {
                tracer.EndSequence("USB Initialization Sequence Complete");
            }
        }

        public bool OpenSerial(string portName, int baudRate)
        {
            // Follows the same order as OpenUSB, adding a modem-port check before the port is
            // opened. Once Normal, it reads the high lock value inside service mode, then the PCN
            // and software version.
            tracer.StartSequence("Beginning The Meter Initialization Sequence");

            try
            {
                StateMustBe(MeterState.Closed);
                Open();
                InitializeClient();
                // Runs before the Transceiver is created, so a port found to be a modem is
                // rejected before it is ever opened.
                PortMustNotBeModem(portName);
                transceiver = new Transceiver(this, tracer, portName, baudRate);
                CreateEvents();
                CreateCommands(transceiver);
                // Stored so the repository lookup and later PersistMeterProperties use this port
                // name as the association key.
                this.portName = portName;
                // get a list of meters that had already been connected.
                FetchMeterProperties(portName);

                try
                {
                    Thread.Sleep(1000);
                    // get the meter status. a new meter comes with enable flag reset.
                    RequestStatus();
                    this.meterState = MeterState.Normal;
                }
                catch
                {
                    RequestStatus();
                    this.meterState = MeterState.Normal;
                }
                finally
                {
                    RequestStatus();
                }

                // The high lock value is requested between EnterServiceMode, which adds the
                // ServiceMode flag, and ExitServiceMode, which sets the state back to exactly
                // Normal. RequestPCN comes after the exit because it only accepts Normal,
                // Discrepant or Batch.
                if (this.MeterState == MeterState.Normal)
                {
                    EnterServiceMode();

                    RequestHighLockValue();

                    ExitServiceMode();
                    RequestPCN();
                    RequestSoftwareVersion();
                }
                DisplayRegisterSettings();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
				return true;
            }
            finally
            {
                tracer.EndSequence("Meter Initialization Sequence Complete");
            }
        }

        /// <summary>
        /// The check applies only when the OS version is below 6.0; newer systems skip it entirely.
        /// Each subkey of the registry key is opened and its AttachedTo value is compared with the
        /// port name after upper-casing both. For example, "com3" matches an AttachedTo of "COM3".
        /// A missing AttachedTo converts to an empty string, so it never matches a non-empty port
        /// name. On those older systems portName must not be null, because ToUpper is called on it.
        /// </summary>
        private void PortMustNotBeModem(string portName)
        {
            OperatingSystem os = Environment.OSVersion;
            tracer.WriteLine(string.Format("OS Version={0}{1}{1}", os.Version, Environment.NewLine));

            Version windowsVista = new Version(6, 0);
            if (os.Version < windowsVista)
            {
                string modemPath = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E96D-E325-11CE-BFC1-08002BE10318}";
                RegistryKey modemKey = Registry.LocalMachine.OpenSubKey(modemPath);
                foreach (string subKeyName in modemKey.GetSubKeyNames())
                {
                    string attachedTo = Convert.ToString(modemKey.OpenSubKey(subKeyName).GetValue("AttachedTo"));
                    if (portName.ToUpper() == attachedTo.ToUpper())
                        throw new MeterNotAvailableException(@"This port appears to be a modem port");
                }
            }
        }

        private void CreateEvents()
        {
            // Every event starts unsignalled (false). As a ManualResetEvent, each stays signalled
            // after Set until something resets it.
            waitForStatus = new System.Threading.ManualResetEvent(false);

            waitForAscendingRegister = new System.Threading.ManualResetEvent(false);

            waitForDescendingRegister = new System.Threading.ManualResetEvent(false);

            waitForControlSum = new System.Threading.ManualResetEvent(false);

            waitForPieceCount = new System.Threading.ManualResetEvent(false);

            waitForSerialNumber = new System.Threading.ManualResetEvent(false);

            waitForPCN = new System.Threading.ManualResetEvent(false);

            waitForEnableMeter = new System.Threading.ManualResetEvent(false);

            waitForDisableMeter = new System.Threading.ManualResetEvent(false);

            waitForStagePostage = new System.Threading.ManualResetEvent(false);

            waitForPostage = new System.Threading.ManualResetEvent(false);

            waitForBatchCount = new System.Threading.ManualResetEvent(false);

            waitForBatchPostage = new System.Threading.ManualResetEvent(false);

            waitForSoftwareVersion = new System.Threading.ManualResetEvent(false);

            waitForHighLockValue = new System.Threading.ManualResetEvent(false);

            waitForMeterCapabilities = new System.Threading.ManualResetEvent(false);

            waitForUnsolicitedMessageCapability = new System.Threading.ManualResetEvent(false);

            waitForMeterParameterization = new System.Threading.ManualResetEvent(false);
            waitForParameter = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// The meter commands are pre-built to save on initialization time and because they are large they need to be persistent.
        /// </summary>
        private void CreateCommands(Transceiver transceiver)
        {
            // The factory is bound to the transceiver. Each command carries a message class, a
            // header, and the event that SetValue signals for its response. Building them once
            // here lets the open sequences and later calls reuse them.
            MessageFactory messageFactory = new MessageFactory(transceiver);
            requestStatusCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestStatus, waitForStatus);
            requestAscendingRegisterCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestAscendingRegister, waitForAscendingRegister);
            requestDescendingRegisterCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestDescendingRegister, waitForDescendingRegister);
            requestControlSumCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestControlSum, waitForControlSum);
            requestPieceCountCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestPieceCount, waitForPieceCount);
            requestSerialNumberCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestSerialNumber, waitForSerialNumber);
            // The PCN request and the unsolicited-message setting use the Device class. The two
            // parameterization requests further down use the Manufacturing class, and the rest use
            // Scale.
            requestPCNCommand = messageFactory.CreateCommand(MessageClass.Device, MessageHeader.RequestPCN, waitForPCN);
            // Enable, disable, stage, reset-batch, service-mode and keyboard commands are paired
            // with waitForStatus. Their outcome is therefore read from the Status that SetValue's
            // ResponseStatus case stores, not from a dedicated field.
            enableMeterCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.EnableMeter, waitForStatus);
            disableMeterCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.DisableMeter, waitForStatus);
            stagePostageCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.StagePostage, waitForStatus);
            requestPostageCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestPostage, waitForPostage);
            // The trip shares waitForPostage with the postage request. When waitingForPostage is
            // set, the postage response that follows a trip is what advances `local` or the batch
            // totals in SetValue.
            tripMeterCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.Trip, waitForPostage);
            resetBatchRegistersCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.ResetBatchRegisters, waitForStatus);
            requestBatchCountCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestBatchCount, waitForBatchCount);
            requestBatchPostageCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestBatchPostage, waitForBatchPostage);
            requestSoftwareVersionCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestSoftwareVersion, waitForSoftwareVersion);
            enterServiceModeCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.EnterServiceMode, waitForStatus);
            exitServiceModeCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.ExitServiceMode, waitForStatus);
            requestHighLockValueCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestHighLockValue, waitForHighLockValue);
            requestMeterCapabilitiesCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.RequestMeterCapabilities, waitForMeterCapabilities);
            setUnsolicitedMessageCapabilityCommand = messageFactory.CreateCommand(MessageClass.Device, MessageHeader.SetUnsolicitedMessageCapability, waitForUnsolicitedMessageCapability);
            enableKeyboardCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.EnableKeyboard, waitForStatus);
            disableKeyboardCommand = messageFactory.CreateCommand(MessageClass.Scale, MessageHeader.DisableKeyboard, waitForStatus);
            requestMeterParameterizationCommand = messageFactory.CreateCommand(MessageClass.Manufacturing, MessageHeader.RequestMeterParameterization, waitForMeterParameterization);
            requestMeterBasePCNCommand = messageFactory.CreateCommand(MessageClass.Manufacturing, MessageHeader.RequestMeterParameter, waitForParameter);
        }

        /// <summary>
        /// Works in three phases. First it moves any .txt files from the per-user isolated store
        /// into the machine store. Next it reads the association repository and chooses the
        /// association for this port. Last it deserializes the values file named after that
        /// association's serial number into `local`.
        /// </summary>
        private void FetchMeterProperties(string portName)
        {
            IsolatedStorageFile machineStore = null;
            IsolatedStorageFileStream fileStream = null;

            IsolatedStorageFile userStore = null;
            IsolatedStorageFileStream userStream = null;

            try
            {
                //Migrate the textfiles to the machinestore instead of the userstore
                machineStore = IsolatedStorageFile.GetMachineStoreForAssembly();
                userStore = IsolatedStorageFile.GetUserStoreForAssembly();
                // Each file is copied by reading its whole text and rewriting it under the same
                // name with FileMode.Create, which overwrites any machine-store copy. The
                // user-store file is deleted only after both streams are closed, so a failed copy
                // leaves the original in place.
                foreach (string file in userStore.GetFileNames("*.txt"))
                {
                    userStream = new IsolatedStorageFileStream(file, FileMode.Open, FileAccess.Read, userStore);
                    StreamReader reader = new StreamReader(userStream);

                    fileStream = new IsolatedStorageFileStream(file, FileMode.Create, FileAccess.Write, machineStore);
                    StreamWriter writer = new StreamWriter(fileStream);

                    writer.Write(reader.ReadToEnd());
                    writer.Flush();

                    fileStream.Close();
                    userStream.Close();

                    userStore.DeleteFile(file);
                }
            }
            finally
            {
                if (machineStore != null)
                    machineStore.Close();
                if (fileStream != null)
                    fileStream.Close();
                if (userStore != null)
                    userStore.Close();
                if (userStream != null)
                    userStream.Close();
            }

            try
            {
                // FileMode.Open fails when the repository has never been written. That
                // FileNotFoundException is caught below, leaving the dictionary unchanged.
                fileStream = new IsolatedStorageFileStream("SMI-Repository.txt", FileMode.Open, FileAccess.Read, machineStore);

                XmlDocument doc = new XmlDocument();
                doc.Load(fileStream);
                // Each MeterAssociation node may carry Port and SerialNumber as attributes or as
                // child elements; the attribute is preferred when both exist.
                // PersistMeterProperties writes only the attribute form.
                XmlNodeList assocList = doc.SelectNodes("ArrayOfMeterAssociation/MeterAssociation");
                foreach (XmlNode node in assocList)
                {
                    MeterAssociation association = new MeterAssociation();

                    XmlAttribute portAttribute = node.Attributes["Port"];
                    if (portAttribute != null)
                        association.Port = portAttribute.Value;
                    else
                    {
                        XmlNode port = node.SelectSingleNode("Port");
                        if (port != null)
                            association.Port = port.InnerText;
                    }

                    XmlAttribute serialNumberAttribute = node.Attributes["SerialNumber"];
                    if (serialNumberAttribute != null)
                        association.SerialNumber = serialNumberAttribute.Value;
                    else
                    {
                        XmlNode serialNumber = node.SelectSingleNode("SerialNumber");
                        if (serialNumber != null)
                            association.SerialNumber = serialNumber.InnerText;
                    }

                    // Entries whose port is null, empty or only whitespace are skipped. If two
                    // entries name the same port, the first one read is kept.
                    if (association.Port != null && association.Port.Trim().Length > 0)
                    {
                        if (!repository.ContainsKey(association.Port))
                            repository.Add(association.Port, association);
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (XmlException)
            {
                // The first time this is called a file may not exist.
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                if (machineStore != null)
                    machineStore.Close();
                if (fileStream != null)
                    fileStream.Close();
            }

            // The saved association for this port is used when one exists. Otherwise a new
            // MeterAssociation is created, whose serial number then decides which values file is
            // tried below.
            if (repository != null)
            {
                if (repository.ContainsKey(portName))
                    this.meterAssociation = repository[portName];
                else
                    this.meterAssociation = new MeterAssociation();
            }
            else
                this.meterAssociation = new MeterAssociation();

            IsolatedStorageFileStream isoStream = null;
            try
            {
                // The values file is named after the associated serial number plus ".txt",
                // matching the name PersistMeterProperties writes under `local.SerialNumber`.
                isoStream = new IsolatedStorageFileStream(meterAssociation.SerialNumber + @".txt", FileMode.Open, FileAccess.Read, machineStore);

                XmlTextReader reader = new XmlTextReader(isoStream);
                XmlSerializer serializer = new XmlSerializer(typeof(MeterValues));
                this.local = (MeterValues)serializer.Deserialize(reader);
            }
            catch (FileNotFoundException)
            {
                // The first time this is called a file may not exist.
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                if (isoStream != null)
                    isoStream.Close();
                if (machineStore != null)
                    machineStore.Close();
            }
        }
        #endregion Open/Close/Dispose USB/Serial methods

        #region Private methods
        /// <summary>
        /// Writes the PC-side register copy and the current state to the trace. Both open sequences
        /// call it at the end.
        /// </summary>
        private void DisplayRegisterSettings()
        {
            tracer.StartMethod("Local Settings");
            tracer.Append(string.Format("-SerialNumber={0}{1}", this.local.SerialNumber, Environment.NewLine));
            tracer.Append(string.Format("-PCN={0}{1}", this.local.PCN, Environment.NewLine));
            tracer.Append(string.Format("-AscendingRegister={0}{1}", this.local.AscendingRegister, Environment.NewLine));
            tracer.Append(string.Format("-DescendingRegister={0}{1}", this.local.DescendingRegister, Environment.NewLine));
            tracer.Append(string.Format("-ControlSum={0}{1}", this.local.ControlSum, Environment.NewLine));
            tracer.Append(string.Format("-PieceCount={0}{1}", this.local.PieceCount, Environment.NewLine));
            tracer.Append(string.Format("{1}The system is {0}{1}", meterState, Environment.NewLine));
            tracer.EndMethod();
        }
        #endregion

        #region Public methods
        public void Dispose()
        {
            // Saves `local` before the transceiver is disposed. The events are closed inside a try
            // whose catch is empty, so a failure there cannot prevent diagnostics from ending. The
            // 250 ms pause comes before the final trace line.
            tracer.StartMethod("Disposing Meter Resources");

            PersistMeterProperties();
            // close the port if it is already open.
            if (transceiver != null)
                transceiver.Dispose();

            try
            {
                // close the events if there are still open.
                waitForStatus.Close();
                waitForAscendingRegister.Close();
                waitForDescendingRegister.Close();
                waitForControlSum.Close();
                waitForPieceCount.Close();
                waitForSerialNumber.Close();
                waitForPCN.Close();
                waitForEnableMeter.Close();
                waitForDisableMeter.Close();
                waitForStagePostage.Close();
                waitForPostage.Close();
                waitForBatchCount.Close();
                waitForBatchPostage.Close();
                waitForSoftwareVersion.Close();
                waitForHighLockValue.Close();
                waitForMeterCapabilities.Close();
                waitForUnsolicitedMessageCapability.Close();
            }
            catch { }

            EndDiagnostics();
            Thread.Sleep(250);
            tracer.EndMethod("Dispose Complete");
        }

        /// <summary>
        /// Returns the meter's current state.
        /// </summary>
        public MeterState MeterState
        {
            get { return meterState; }
        }

        /// <summary>
        /// Returns the SMI's version number.
        /// </summary>
        /// <returns>string</returns>
        public string AssemblyVersion
        {
            get
            {
                if (assemblyVersion == null)
                {
                    assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    tracer.WriteLine(string.Format("SMI Version={0}{1}{1}", AssemblyVersion, Environment.NewLine));
                }
                return string.Format("{0}.{1:00}.{2:0000}.{3:00}", assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build, assemblyVersion.Revision);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the client wants the Meter left enabled.
        /// </summary>
        internal bool EnableDesired
        {
            // TripMeter(decimal) disables the meter after a trip when this is false.
            // ResetRegisters and CheckForDiscrepancy re-enable the meter afterwards when it is
            // true.
            get { return enableDesired; }
            set { enableDesired = value; }
        }

        /// <summary>
        /// Returns the meter's unique serial number.
        /// </summary>
        public string SerialNumber
        {
            // These register properties return the PC-side copy. The Request methods update
            // `meter` instead, so calling them does not change what these properties report. Only
            // trips, CloseBatch, ResetRegisters and loading from storage change `local`.
            get { return local.SerialNumber; }
        }

        /// <summary>
        /// Returns the meter's personal configuration number (PCN).
        /// </summary>
        public string PCN
        {
            get { return local.PCN; }
        }

        /// <summary>
        /// Returns the meter's ascending register.
        /// </summary>
        public decimal AscendingRegister
        {
            get { return local.AscendingRegister; }
        }

        /// <summary>
        /// Returns the meter's descending register.
        /// </summary>
        public decimal DescendingRegister
        {
            get { return local.DescendingRegister; }
        }

        /// <summary>
        /// Returns the meter's control sum value.
        /// </summary>
        public decimal ControlSum
        {
            get { return local.ControlSum; }
        }

        /// <summary>
        /// Returns the meter's piece count.
        /// </summary>
        public int PieceCount
        {
            get { return local.PieceCount; }
        }

        /// <summary>
        /// Returns the meter's postage value.
        /// </summary>
        public decimal Postage
        {
            // The last value taken from a postage response. RequestPostage sets it to -1 while it
            // waits for a reply.
            get { return postage; }
        }

        /// <summary>
        /// Returns the meter's unsynchronized register discrepancy value.
        /// </summary>
        public decimal Discrepancy
        {
            // Holds the last non-zero register difference that CompareRegisters found. StateMustBe
            // passes this value into the DiscrepancyException it raises for a Discrepant state.
            get { return discrepancy; }
        }

        /// <summary>
        /// Returns the value above which the meter will not strike postage.
        /// </summary>
        public decimal HighLockValue
        {
            get { return highLockValue; }
        }

        /// <summary>
        /// Returns a value indicating whether the Meter is enabled.
        /// </summary>
        public bool MeterEnabled
        {
            get { return meterEnabled; }
            internal set
            {
                // The Status setter calls this for every status response, so each status signals
                // either the enable or the disable event. Code that writes the meterEnabled field
                // directly signals neither event.
                meterEnabled = value;
                // see if anyone is waiting for the meter to be enabled or disabled
                // and if so then set it.

                if (meterEnabled)
                    waitForEnableMeter.Set();
                else
                    waitForDisableMeter.Set();
            }
        }

        /// <summary>
        /// Returns a value indicating whether the postage is low.
        /// </summary>
        public bool PostageLow
        {
            get { return postageLow; }
        }

        /// <summary>
        /// Returns the number of mails processed in batch mode.
        /// </summary>
        public int BatchCount
        {
            get { return batchCount; }
        }

        /// <summary>
        /// Returns the total postage printed in batch mode.
        /// </summary>
        public decimal BatchPostage
        {
            get { return batchPostage; }
        }

        /// <summary>
        /// This property is only called by the Transceiver's ProcessMeterResponse event handler.
        /// </summary>
        public Status Status
        {
            get { return status; }
            internal set
            {
                // Copies the enable and low-postage bits, then records each alarm bit as an
                // exception on the transceiver instead of throwing. When several bits are set, the
                // one checked last wins. For example, with both FatalError and InsufficientFunds
                // set, the stored exception is InsufficientFundsException.
                status = value;
                MeterEnabled = status.MeterEnabled;
                postageLow = status.LowPostageWarning;

                // NO EXCEPTIONS CAN BE THROWN OUT OF HERE and OnMessageEvent because I am invoking them on a separate thread.

                if (status.EnergyStarStatus == true)
                    transceiver.exception = new EnergyStarStatusException();

                if (status.FatalError == true)
                    transceiver.exception = new FatalErrorException();

                if (status.ServiceMode == true && this.MeterState != MeterState.ServiceMode)
                    transceiver.exception = new ServiceModeException();

                if (status.InspectionsDue == true)
                    transceiver.exception = new InspectionsDueException();

                if (status.ProceduralError == true)
                    transceiver.exception = new ProceduralErrorException();

                if (status.InsufficientFunds == true)
                    transceiver.exception = new InsufficientFundsException();

                if (status.CheckDate == true)
                    transceiver.exception = new CheckDateException();

                if (status.DateDucked == true)
                    transceiver.exception = new DateDuckedException();

                // This is set here because some meters because to lock up when the enable meter command
                // is sent after a trip is complete therefore we need to know when the trip is complete.
                if (status.TripComplete == true && meterState == MeterState.Batch)
                    waitingForPostage = true;
            }
        }

        public void Initialize(string key)
        {
            // The key must match one of three fixed strings exactly, with case counting. Any other
            // value, including null through the switch's default branch, leaves the client Invalid
            // and hands InitializationFailureException to ExceptionHandler.
            client = LicensedClients.Invalid;
            switch (key)
            {
                case "LICENSE-KEY-SHIPPING":
                    client = LicensedClients.SendSuiteShipping5;
                    break;
                case "LICENSE-KEY-ASCENT":
                    client = LicensedClients.Ascent7_3;
                    break;
                case "LICENSE-KEY-DESKTOP":
                    client = LicensedClients.SendSuiteDesktop0;
                    break;
                default:
                    ExceptionHandler.Throw(new InitializationFailureException());
                    break;
            }
        }

        public string RequestSerialNumber()
        {
            tracer.StartMethod("Requesting Serial Number");

            try
            {
                StateMustBe(MeterState.Normal | MeterState.Discrepant | MeterState.Batch);
                // The field is cleared before sending, so a reply that never arrives leaves an
                // empty string instead of an older serial number. The method returns the meter's
                // value; `local` is left unchanged.
                meter.SerialNumber = string.Empty;
                requestSerialNumberCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("SerialNumber={0}", meter.SerialNumber));
            return meter.SerialNumber;
        }

        public string RequestPCN()
        {
            tracer.StartMethod("Requesting PCN");

            try
            {
                StateMustBe(MeterState.Normal | MeterState.Discrepant | MeterState.Batch);
                // Clears the PCN so that a missing reply shows as empty. SetValue's
                // parameterization parsing and the prefix checks in TripMeter and RequestBaseModel
                // all read the value stored here.
                meter.PCN = string.Empty;
                requestPCNCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("PCN={0}", meter.PCN));
            return meter.PCN;
        }

        public decimal RequestAscendingRegister()
        {
            // Has no state check, so it also runs from CompareRegisters and CloseBatch in
            // Discrepant or Batch state. A missing reply returns the sentinel 0.
            tracer.StartMethod("Requesting Ascending Register");

            try
            {
                meter.AscendingRegister = 0;
                requestAscendingRegisterCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("AscendingRegister={0}", meter.AscendingRegister));
            return meter.AscendingRegister;
        }

        public decimal RequestDescendingRegister()
        {
            tracer.StartMethod("Requesting Descending Register");

            try
            {
                meter.DescendingRegister = 0;
                requestDescendingRegisterCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("DescendingRegister={0}", meter.DescendingRegister));
            return meter.DescendingRegister;
        }

        public decimal RequestControlSum()
        {
            tracer.StartMethod("Requesting Control Sum");

            try
            {
                meter.ControlSum = 0;
                requestControlSumCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("ControlSum={0}", meter.ControlSum));
            return meter.ControlSum;
        }

        public int RequestPieceCount()
        {
            tracer.StartMethod("Requesting Piece Count");

            try
            {
                // Int32.MinValue is the no-reply sentinel, so an unanswered request returns
                // -2147483648 instead of an older count.
                meter.PieceCount = Int32.MinValue;
                requestPieceCountCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("PieceCount={0}", meter.PieceCount));
            return meter.PieceCount;
        }

        public bool RequestStatus()
        {
            tracer.StartMethod("Requesting Status");

            // Up to three sends are made, with 500 ms between failed sends. Success here means
            // Send returned true. The status field is cleared first, so the result reports whether
            // the Status setter stored a new status during these attempts.
            int tries = 1;
            status = null;
            try
            {
                bool success = false;
                while (!success && tries <= 3)
                {
                    success = this.requestStatusCommand.Send();
                    if (!success)
                    {
                        if (tries <= 3)
                        {
                            tries++;
                            tracer.Append(string.Format("{1}\tMeter is unresponsive.  Will try again in {0}ms.{1}", retryTime, Environment.NewLine));
                            Thread.Sleep(retryTime);
                        }
                        else
                        {
                            try { MyLogger.Log("Meter.RequestStatus thow MeterNotAvailableException"); }
                            catch (Exception exc) { MyLogger.Log("Meter.RequestStatus Exception " + exc.Message); }
                            ExceptionHandler.Throw(new MeterNotAvailableException("Meter did not respond to the command"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try { MyLogger.Log("Meter.RequestStatus " + ex.StackTrace); }
                catch (Exception exc) { MyLogger.Log("Meter.RequestStatus Exception " + exc.Message); }
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Status Request Complete");
            }
            return (status != null) ? true : false;
        }

        public bool SetPostage(decimal postage)
        {
            // Requires Normal. It refreshes the status, disables the meter if it is enabled, and
            // compares registers, which can add Discrepant and raise before any postage is staged.
            // It then stages the amount and reads it back.
            tracer.StartSequence("Beginning The Set Postage Sequence");

            try
            {
                StateMustBe(MeterState.Normal);
                RequestStatus();

                if (MeterEnabled) DisableMeter();

                CompareRegisters();
                StagePostage(postage);
                RequestPostage();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndSequence("Set Postage Sequence Complete");
            return true;
        }

        private bool StagePostage(decimal postage)
        {
            tracer.StartMethod("Staging Postage");

            try
            {
                // The status is cleared before staging because the stage command is answered on
                // waitForStatus with a fresh Status.
                status = null;
                stagePostageCommand.Send(postage);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("Postage Staged={0}", postage));
            return true;
        }

        public decimal RequestPostage()
        {
            tracer.StartMethod("Requesting Postage");

            int tries = 1;
            // -1 is the sentinel that drives the loop. Any value from a postage response ends it.
            // If three sends leave it at -1, CommandFailedException is raised. A reply on the
            // first send, such as 0.55, ends the loop after one send.
            postage = -1;
            try
            {
                StateMustBe(MeterState.Normal);
                while (postage == -1 && tries <= 3)
                {
                    requestPostageCommand.Send();
                    if (postage == -1 && tries <= 3)
                    {
                        tries++;
                        tracer.Append(string.Format("{1}\tMeter is uncooperative.  Will try again in {0}ms.{1}", retryTime, Environment.NewLine));
                        Thread.Sleep(retryTime);
                    }
                    else
                        meterEnabled = true;
                }
                if (postage == -1)
                {
                    tracer.Append(string.Format("{0}Failed to request the postage{0}", Environment.NewLine));
                    try { MyLogger.Log("Meter.RequestPostage (this.postage == decimal.MinusOne) value==" + postage.ToString()); }
                    catch (Exception exc) { MyLogger.Log("Meter.RequestPostage Exception " + exc.Message); }
                    ExceptionHandler.Throw(new CommandFailedException("Failed to request the postage"));
                }
            }
            catch (Exception ex)
            {
                try { MyLogger.Log("Meter.RequestPostage " + ex.StackTrace); }
                catch (Exception exc) { MyLogger.Log("Meter.RequestPostage Exception " + exc.Message); }
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("Postage={0}", postage));
            return postage;
        }

        public bool DisableMeter()
        {
            tracer.StartMethod("Disabling Meter");

            // Success is judged from meterEnabled, which the Status setter updates from the reply
            // to the disable command. The command is sent up to three times with 500 ms between
            // attempts. This is allowed in Discrepant state, so a meter can still be switched off
            // while registers disagree.
            bool success = false;
            int tries = 1;
            try
            {
                StateMustBe(MeterState.Normal | MeterState.Discrepant | MeterState.Batch);
                while (!success && tries <= 3)
                {
                    disableMeterCommand.Send();
                    success = !meterEnabled;
                    if (!success && tries <= 3)
                    {
                        tries++;
                        tracer.Append(string.Format("{1}\tMeter is uncooperative.  Will try again in {0}ms.{1}", retryTime, Environment.NewLine));
                        Thread.Sleep(retryTime);
                    }
                }

                if (!success)
                {
                    tracer.Append(string.Format("{0}Failed to disable the meter{0}", Environment.NewLine));
                    ExceptionHandler.Throw(new CommandFailedException("Failed to disable the meter"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("DisableMeter={0}", success.ToString()));
            return success;
        }

        /// <summary>
        /// A method to enable the meter with tracing for a user.
        /// </summary>
        public bool EnableMeter()
        {
            tracer.StartMethod("Enabling Meter");

            bool success = false;
            int tries = 1;
            try
            {
                // Discrepant is not allowed here. A state of Normal plus Discrepant fails
                // StateMustBe with a DiscrepancyException, which is why ResetRegisters clears that
                // flag before it re-enables the meter.
                StateMustBe(MeterState.Normal | MeterState.Batch);
                while (!success && tries <= 3)
                {
                    enableMeterCommand.Send();
                    success = meterEnabled;
                    if (!success && tries <= 3)
                    {
                        tries++;
                        tracer.Append(string.Format("{1}Meter is uncooperative.  Will try again in {0}ms.{1}", retryTime, Environment.NewLine));
                        Thread.Sleep(retryTime);
                    }
                }

                if (!success)
                {
                    tracer.Append(string.Format("{0}Failed to enable the meter{0}", Environment.NewLine));
                    try { MyLogger.Log("Meter.EnableMeter " + success.ToString()); }
                    catch (Exception exc) { MyLogger.Log("Meter.EnableMeter Exception " + exc.Message); }
                    ExceptionHandler.Throw(new CommandFailedException("Failed to enable the meter"));
                }
            }
            catch (Exception ex)
            {
                try { MyLogger.Log("Meter.EnableMeter " + ex.StackTrace); }
                catch (Exception exc) { MyLogger.Log("Meter.EnableMeter Exception " + exc.Message); }
                ExceptionHandler.Throw(ex);
            }
            tracer.EndMethod(string.Format("EnableMeter={0}", success.ToString()));
            return success;
        }

        public bool RequestMeterCapabilities()
        {
            tracer.StartMethod("Requesting Meter Capabilities");

            bool capabilities = false;
            try
            {
                // Only accepted while the state is Closed. The result is whatever the capabilities
                // command's Send returns.
                StateMustBe(MeterState.Closed);
                capabilities = this.requestMeterCapabilitiesCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod(string.Format("Meter Capabilities Request Complete={0}", postage));
            }

            return capabilities;
        }

        public bool TripMeter()
        {
            tracer.StartMethod("Tripping Meter");

            bool success = false;
            try
            {
                // Requires Normal. The status is cleared and waitingForPostage is set before
                // sending, so the postage response that follows the trip advances `local` in
                // SetValue exactly once. Success is taken from the TripComplete bit of the new
                // status.
                StateMustBe(MeterState.Normal);
                this.status = null;
                waitingForPostage = true;

                if (this.tripMeterCommand.Send())
                    success = this.status.TripComplete;

                if (!success)
                    ExceptionHandler.Throw(new FailureToTripException());
            }
            catch (Exception ex)
            {
                /* If the transceiver has failed, we are hosed.*/
                RequestPCN();  

                // Recovery is attempted only for a PCN starting with "G9": a trip counts as done
                // if the descending register fell by exactly the postage. For example, local
                // 100.00, meter 99.45 and postage 0.55 gives a difference of 0.55, so `local` is
                // advanced and the piece count rises by one. Any other difference raises
                // MeterNotAvailableException. Other prefixes pass on the original exception.
                if (meter.PCN.Substring(0, 2) == "G9")  // This is a 400C meter.  More grace!
                {
                    RequestDescendingRegister();
                    if (local.DescendingRegister - meter.DescendingRegister == postage)
                    {
                        local.AscendingRegister += postage;
                        local.DescendingRegister -= postage;
                        ++local.PieceCount;
                        success = true;
                        // We are done!!!
                    }
                    else
                    {
                        ExceptionHandler.Throw(new MeterNotAvailableException("Could not communicate with meter"));
                        // It did not strick.  Therefore we are done.
                    }
                }
                else
                {  // This is not a 400C.  Bail out!
                    ExceptionHandler.Throw(ex);
                }
            }
            finally
            {
                // Cleared on every exit so that a later postage response not caused by this trip
                // cannot change the registers.
                waitingForPostage = false;
            }
            tracer.EndMethod(string.Format("Trip Complete={0}", postage));
            return success;
        }

        public int RequestBatchCount()
        {
            tracer.StartMethod("Requesting Batch Count");

            try
            {
                // Batch state is not allowed here. Int32.MinValue marks a missing reply.
                StateMustBe(MeterState.Normal | MeterState.Discrepant);
                batchCount = Int32.MinValue;
                requestBatchCountCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("Batch Count={0}", batchCount));
            return batchCount;
        }

        public decimal RequestBatchPostage()
        {
            tracer.StartMethod("Requesting Batch Postage");

            try
            {
                // -1 marks a missing reply. The response overwrites batchPostage outright, so it
                // replaces the running total kept during batch mode.
                StateMustBe(MeterState.Normal | MeterState.Discrepant);
                batchPostage = -1;
                requestBatchPostageCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("Batch Postage={0}", batchPostage));
            return batchPostage;
        }

        /// <summary>
        /// To reset the meter's batch registers
        /// </summary>
        public bool ResetBatchRegisters()
        {
            // Has no state check. The status is cleared so that the BatchRegistersCleared bit
            // returned comes from this reset's reply.
            tracer.StartMethod("Resetting Batch Registers");

            try
            {
                status = null;
                resetBatchRegistersCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod("Batch Registers Reset");
            return status.BatchRegistersCleared;
        }

        public bool Flush()
        {
            tracer.StartMethod("Flushing Registers");

            bool success = false;
            try
            {
                // Saves `local` and the association on demand, but only in Normal state.
                StateMustBe(MeterState.Normal);
                PersistMeterProperties();
                success = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Flush Complete");
            }
            return success;
        }

        public string RequestSoftwareVersion()
        {
            tracer.StartMethod("Requesting Software Version");

            try
            {
                // Has no state check, which lets OpenSerial call it while the state is Normal
                // right after leaving service mode.
                meter.SoftwareVersion = string.Empty;
                requestSoftwareVersionCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }

            tracer.EndMethod(string.Format("Software Version ={0}", meter.SoftwareVersion));
            return meter.SoftwareVersion;
        }

        public void BeginDiagnostics(string filePath)
        {
            // Defaults to overwriting the log instead of appending to it.
            BeginDiagnostics(filePath, false); // defaults to create
        }

        public void BeginDiagnostics(string filePath, bool append)
        {
            tracer.StartMethod("Initializing Diagnostics");

            // Only an empty string is replaced by a log file in the user's personal folder; a null
            // path is passed on unchanged.
            if (filePath == string.Empty)
                filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ELDALIA-SMI.Log";
            try
            {
                tracer.BeginDiagnostics(filePath, append);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Capturing Diagnostics");
            }
        }

        public void EndDiagnostics()
        {
            tracer.StartMethod("Terminating Diagnostics");

            try
            {
                tracer.EndDiagnostics();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Diagnostics Terminated");
            }
        }

        public string DiscoverMeters()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();

        }
        #endregion

        #region Public sequences
        /// <summary>
        /// The following sequence directs the PC and the meter to enable
        /// printing and strike the specified amount of postage.
        /// </summary>
        public bool TripMeter(decimal postage)
        {
            // Full trip sequence, in this order: status, disable, register comparison, stage, read
            // back, enable, trip. Registers are saved only when the trip succeeded. When the
            // client does not want the meter left enabled, there is a 1500 ms pause before
            // disabling it.
            tracer.StartSequence("Beginning The Trip Meter Sequence");
            bool success = false;
            try
            {
                StateMustBe(MeterState.Normal);
                RequestStatus();

                if (MeterEnabled) DisableMeter();

                CompareRegisters();
                StagePostage(postage);
                RequestPostage();
                EnableMeter();
                success = TripMeter();

                if (success) PersistMeterProperties();

                if (!enableDesired)
                {
                    tracer.WriteLine(string.Format("The meter needs some time to rest after the long trip.  Waiting 1500ms.{0}", Environment.NewLine));
                    Thread.Sleep(1500);
                    DisableMeter();
                }
            }
            catch (Exception ex)
            {
                try { MyLogger.Log("Meter.TripMeter StackTrace :: " + ex.StackTrace); }
                catch (Exception exc) { MyLogger.Log("Meter.TripMeter Exception " + exc.Message); }
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndSequence("Trip Meter Sequence Complete");
            }
            return success;
        }
        
        /// <summary>
        /// Re the reset check-in/out tool.
        /// </summary>
        public bool ResetRegisters()
        {
            tracer.StartSequence("Beginning The Reset Registers Sequence");
            try
            {
                // Accepted in any state that has no Closed bit, so a Discrepant meter can be
                // resynchronised. Each value read from the meter replaces the PC-side copy, which
                // is then saved.
                StateMustNotBe(MeterState.Closed);

                RequestStatus();

                if (MeterEnabled) DisableMeter();

                local.SerialNumber = RequestSerialNumber();
                local.PCN = RequestPCN();
                local.AscendingRegister = RequestAscendingRegister();
                local.DescendingRegister = RequestDescendingRegister();
                local.ControlSum = RequestControlSum();
                local.PieceCount = RequestPieceCount();

                PersistMeterProperties();

                // Discrepant is cleared before EnableMeter because EnableMeter rejects that flag.
                // The state is then set to exactly Normal, which also drops Batch or ServiceMode.
                meterState &= ~MeterState.Discrepant;

                if (enableDesired)
                    EnableMeter();

                meterState = MeterState.Normal;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndSequence("Reset Registers Sequence Complete");
            }
            return true;
        }

        public bool OpenBatch()
        {
            // -1 means no amount is staged. OpenBatch(decimal) stages any value above -1,
            // including 0.
            return OpenBatch(-1);
        }

        /// <summary>
        /// The following sequence directs the PC and the meter to enable printing in 
        /// preparation for batch mode operations in which no registers are updated 
        /// followed by an additional sequence of commands that update the printing 
        /// registers once the batch is complete.
        /// </summary>
        public bool OpenBatch(decimal postage)
        {
            tracer.StartSequence("Beginning The Open Batch Sequence");
            bool success = false;
            try
            {
                StateMustBe(MeterState.Normal);

                RequestStatus();

                if (MeterEnabled) DisableMeter();

                // CompareRegisters has just refreshed `meter`'s ascending register, and the piece
                // count and control sum are read next. Together they form the batch snapshot that
                // CloseBatch subtracts from.
                CompareRegisters();
                RequestPieceCount();
                RequestControlSum();

                batch.AscendingRegister = meter.AscendingRegister;
                batch.PieceCount = meter.PieceCount;
                batch.ControlSum = meter.ControlSum;

                batchCount = 0;
                batchPostage = 0;

                if (postage > -1)
                {
                    StagePostage(postage);
                    RequestPostage();
                }

                // The state is replaced with exactly Batch. From here, postage responses after
                // trips are counted into batch totals instead of `local`.
                meterState = MeterState.Batch;
                success = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndSequence("Open Batch Sequence Complete");
            }
            return success;
        }

        public bool CloseBatch()
        {
            tracer.StartSequence("Beginning The Close Batch Sequence");

            bool success = false;
            try
            {
                // The pauses on the successful path add up to 19 seconds: nine of 2000 ms and one
                // of 1000 ms. The serial number and control sum are checked before anything is
                // changed; a mismatch adds Discrepant and raises.
                Thread.Sleep(2000);
                StateMustBe(MeterState.Normal | MeterState.Discrepant | MeterState.Batch);
                Thread.Sleep(1000);
                RequestSerialNumber();
                if (meter.SerialNumber != local.SerialNumber)
                {
                    RequestPCN();
                    meterState |= MeterState.Discrepant;
                    ExceptionHandler.Throw(new SerialNumberDiscrepancyException(meter));
                }

                Thread.Sleep(2000);
                RequestControlSum();
                if (meter.ControlSum != local.ControlSum)
                {
                    RequestPCN();
                    meterState |= MeterState.Discrepant;
                    ExceptionHandler.Throw(new ControlSumDiscrepancyException(meter));
                }

                Thread.Sleep(2000);
                DisableMeter();

                Thread.Sleep(2000);
                RequestAscendingRegister();
                // Batch totals are differences from the snapshot. For example, an ascending
                // register of 1250.00 now and 1200.00 at open gives 50.00, and piece counts of 812
                // and 800 give 12.
                batchPostage = meter.AscendingRegister - batch.AscendingRegister;

                Thread.Sleep(2000);
                RequestDescendingRegister();

                Thread.Sleep(2000);
                RequestPieceCount();
                batchCount = meter.PieceCount - batch.PieceCount;

                Thread.Sleep(2000);
                // The PC-side copy takes the meter's values, so trips during the batch are
                // reflected in `local` only from this point, and the state returns to Normal.
                local = meter;

                Thread.Sleep(2000);
                meterState = MeterState.Normal;
                success = true;
                Thread.Sleep(2000);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndSequence("Close Batch Sequence Complete");
            }
            return success;
        }

        public bool ClearBatch()
        {
            tracer.StartSequence("Beginning The Clear Batch Sequence");
            bool success = false;
            try
            {
                // Requires Normal. It resets the meter's batch registers, zeroes the PC's running
                // totals, and reports the BatchRegistersCleared bit from the reset's reply.
                StateMustBe(MeterState.Normal);

                ResetBatchRegisters();

                batchCount = 0;
                batchPostage = 0;
                success = status.BatchRegistersCleared;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndSequence("Clear Batch Sequence Complete");
            }
            return success;

        }

        public bool BatchStatus(ref long batchCount, ref decimal batchPostage)
        {
            tracer.StartMethod("Retrieving Batch Status");

            try
            {
                StateMustBe(MeterState.Normal | MeterState.Batch);

                // Returns the cached totals without contacting the meter. The int count widens to
                // the caller's long.
                batchCount = this.batchCount;
                batchPostage = this.batchPostage;

                tracer.Append(string.Format("   Count={0}\n", batchCount));
                tracer.Append(string.Format("   Postage={0}\n", batchPostage));
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Batch Status Complete");
            }
            return true;

        }

        public void CheckForDiscrepancy()
        {
            tracer.StartSequence("Beginning The Check For Discrepancy Sequence");

            try
            {
                // Runs the same register comparison used before staging postage, on a disabled
                // meter. It re-enables the meter afterwards if the client wants it enabled. The
                // early return still passes through the finally trace.
                StateMustBe(MeterState.Normal | MeterState.Discrepant);
                RequestStatus();
                if (MeterEnabled)
                    DisableMeter();
                CompareRegisters();
                if (enableDesired)
                    EnableMeter();
                return;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndSequence("Check For Discrepancy Sequence Complete");
            }
        }

        public System.Version RequestFirmwareVersion()
        {
            // Has no state check of its own. The version comes from the parameterization reply
            // parsed in SetValue.
            RequestMeterParameterizations();
            return meter.FirmwareVersion;
        }

        public string RequestBaseModel()
        {
            string model = "[unknown]";

            try
            {
                // Clears the PCN, requests it, and maps two PCN prefixes to fixed model names; any
                // other prefix gives "[unknown]". A PCN shorter than two characters makes
                // Substring throw, and that exception goes to ExceptionHandler.
                StateMustBe(MeterState.Normal | MeterState.Discrepant);
                meter.PCN = string.Empty;
                RequestPCN();
                if (meter.PCN != null && meter.PCN.Substring(0, 2) == "G9")
                    model = "DM300c/DM400c";
                if (meter.PCN != null && meter.PCN.Substring(0, 2) == "1D")
                    model = "DM500+";
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            return model;
        }

        private void InitializeClient()
        {
            // Called by both open paths before any port is used, so an unaccepted or missing
            // Initialize call stops the open.
            if (client == LicensedClients.Invalid)
            {
                ExceptionHandler.Throw(new InitializationFailureException());
            }
        }
        #endregion Public sequences

        #region Advanced methods
        private void SetUnsolicitedMessageCapability()
        {
            tracer.StartMethod("Setting Unsolicited Message Capability");

            try
            {
                // Called only from OpenUSB, after the state has become Normal.
                StateMustBe(MeterState.Normal | MeterState.Discrepant);
                setUnsolicitedMessageCapabilityCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Set Unsolicited Message Capability Complete");
            }
        }

        private bool EnterServiceMode()
        {
            tracer.StartMethod("Entering Service Mode");

            // The ServiceMode flag is added before sending, and success is read from the reply's
            // status. The loop can send up to four times, pausing only after the first two
            // failures. Any failure sets the state to Closed.
            bool success = false;
            int tries = 0;
            try
            {
                while (!success && tries <= 3)
                {
                    tries++;
                    this.meterState |= MeterState.ServiceMode;
                    this.enterServiceModeCommand.Send();
                    success = status.ServiceMode;
                    if (!success && tries < 3)
                    {
                        tracer.Append(string.Format("{1}\tMeter is uncooperative.  Will try again in {0}ms.{1}", retryTime, Environment.NewLine));
                        Thread.Sleep(retryTime);
                    }
                }

                if (!success)
                {
                    tracer.Append(string.Format("{0}Failed to enter service mode{0}", Environment.NewLine));
                    ExceptionHandler.Throw(new CommandFailedException("Failed to enter service mode"));
                }
            }
            catch (Exception ex)
            {
                this.meterState = MeterState.Closed;
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Enter Service Mode Complete");
            }

            return status.ServiceMode;
        }

        private bool ExitServiceMode()
        {
            tracer.StartMethod("Exiting Service Mode");

            bool stillInServiceMode = true;
            int tries = 1;
            try
            {
                // A MeterNotAvailableException from a single send is ignored so the next pass can
                // retry, up to three sends. On success the state is set to exactly Normal, which
                // drops ServiceMode and every other flag.
                while (stillInServiceMode && tries <= 3)
                {
                    try
                    {
                        this.exitServiceModeCommand.Send();
                    }
                    catch (MeterNotAvailableException) { } //Ignore this exception, we'll retry on the next iteration
                    stillInServiceMode = status.ServiceMode;
                    if (stillInServiceMode && tries <= 3)
                    {
                        tries++;
                        tracer.Append(string.Format("{1}\tMeter is uncooperative.  Will try again in {0}ms.{1}", retryTime, Environment.NewLine));
                        Thread.Sleep(retryTime);
                    }
                }
                if (stillInServiceMode)
                {
                    tracer.Append(string.Format("{0}Failed to exit service mode{0}", Environment.NewLine));
                    ExceptionHandler.Throw(new CommandFailedException("Failed to exit service mode"));
                }
                else
                    meterState = MeterState.Normal;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod("Exit Service Mode Complete");
            }

            return !status.ServiceMode;
        }

        private decimal RequestHighLockValue()
        {
            tracer.StartMethod("Requesting High Lock Value");

            try
            {
                // 0 marks a missing reply. OpenSerial calls this only while the meter is in
                // service mode.
                this.highLockValue = 0;
                requestHighLockValueCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod(string.Format("High Lock Value = {0}", highLockValue));
            }
            return highLockValue;
        }

        public string RequestMeterParameterizations()
        {
            tracer.StartMethod("Requesting Meter Parameterizations");

            try
            {
                // The firmware version is set to null before sending, and the result is that
                // version as text. Parsing depends on the PCN read earlier, so RequestPCN should
                // run first.
                this.meter.FirmwareVersion = null;
                requestMeterParameterizationCommand.Send();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Throw(ex);
            }
            finally
            {
                tracer.EndMethod(string.Format("Firmware Version = {0}", meter.FirmwareVersion));
            }
            return meter.FirmwareVersion.ToString();
        }

        private void DisplayStatus(Status status)
        {
            // Writes one tag to the trace for each status bit that is set, wrapped in a Status
            // element.
            StringBuilder builder = new StringBuilder("\t<Status>");
            if (status.EnergyStarStatus)
                builder.Append("<Invalid Encryption Keys>");
            if (status.CheckDate)
                builder.Append("<Check Date>");
            if (status.InsufficientFunds)
                builder.Append("<Insufficient Funds>");
            if (status.LowPostageWarning)
                builder.Append("<Low Postage Warning>");
            if (status.ServiceMode)
                builder.Append("<Service Mode>");
            if (status.MeterEnabled)
                builder.Append("<Meter Enabled>");
            if (status.BatchRegistersCleared)
                builder.Append("<Batch Registers Cleared>");
            if (status.TripComplete)
                builder.Append("<Trip Complete>");
            if (status.FatalError)
                builder.Append("<Fatal Error>");
            if (status.KeyboardDisabled)
                builder.Append("<Keyboard Disabled>");
            if (status.DateDucked)
                builder.Append("<Date Ducked>");
            if (status.InspectionsDue)
                builder.Append("<Inspections Due/Required PB232 Meters>");
            if (status.MfgPins)
                builder.Append("<Mfg Pins On PB232 Meters>");
            if (status.MfgMode)
                builder.Append("<Mfg Mode--Paragon & PB232>");
            if (status.ProceduralError)
                builder.Append("<Procedural Error>");
            if (status.PrivilegeAccess)
                builder.Append("<Privilege Access>");
            builder.Append("</Status>");
            tracer.WriteLine(builder.ToString());

        }

        private string OutputMeterState(MeterState meterState)
        {
            // Closed, Normal, Batch and ServiceMode are matched only as the whole value, but
            // Discrepant is tested as a bit. Normal plus Discrepant therefore prints "Discrepant"
            // alone. The trailing ", " is removed.
            string states = string.Empty;
            if (meterState == MeterState.Closed)
                states += "Closed, ";
            if (meterState == MeterState.Normal)
                states += "Normal, ";
            if ((meterState & MeterState.Discrepant) > 0)
                states += "Discrepant, ";
            if (meterState == MeterState.Batch)
                states += "Batch, ";
            if (meterState == MeterState.ServiceMode)
                states += "ServiceMode, ";
            if (states.Length > 2)
                states = states.Substring(0, states.Length - 2);  // eat last comma and blank.
            return states;
        }

        /// <summary>
        /// Fails if meter left in this state
        /// </summary>
        private void StateMustNotBe(MeterState deniedState)
        {
            tracer.WriteLine(string.Format("  Meter state = {0}.{1}", OutputMeterState(meterState), Environment.NewLine));
            // Fails when any bit of the denied state is present in the current state.
            if ((meterState & deniedState) > 0)
                throw new MeterStateNotCorrectException();
        }

        /// <summary>
        /// Fails if meter is not in one of these states
        /// </summary>
        private void StateMustBe(MeterState requiredState)
        {
            // Example: state Batch with requirement Normal | Discrepant | Batch passes. State
            // Normal plus Discrepant with requirement Normal fails on the Discrepant bit and
            // raises DiscrepancyException with the last recorded discrepancy.
            tracer.WriteLine(string.Format("  Meter state = {0}.{1}", OutputMeterState(meterState), Environment.NewLine));
            // States are flags, so a combined requirement such as Normal | Batch passes when any
            // one of those bits is set, unless a Discrepant bit is set that it does not allow.
            if ((meterState & requiredState) == 0 || (meterState & ~requiredState & MeterState.Discrepant) > 0)
            {
                // A state with the Discrepant bit gets the discrepancy exception carrying the
                // last recorded amount; any other mismatch gets a generic state error.
                if ((meterState & MeterState.Discrepant) > 0)
                {
                    try { MyLogger.Log("Meter.StateMustBe StateMustBe this.meterState=MeterState.Discrepant Throw DiscrepancyException "); }
                    catch (Exception exc) { MyLogger.Log("Meter.StateMustBe Exception " + exc.Message); }
                    throw new DiscrepancyException(discrepancy, meter);
                }
                else
                {
                    try { MyLogger.Log("Meter.StateMustBe this.meterState ==0 Throw MeterStateNotCorrectException " + meterState.ToString()); }
                    catch (Exception exc) { MyLogger.Log("Meter.StateMustBe Exception " + exc.Message); }
                    throw new MeterStateNotCorrectException();
                }
            }
                
        }

        private void PersistMeterProperties()
        {
            // Nothing is written until `local` has a serial number. That serial number names the
            // values file and is recorded against the current port.
            if (local.SerialNumber != null && local.SerialNumber.Length > 0)
            {
                IsolatedStorageFile machineStore = IsolatedStorageFile.GetMachineStoreForAssembly();

                try
                {
                    if (this.meterAssociation == null)
                        meterAssociation = new MeterAssociation();
                    Trace.Assert(portName.Length > 0);
                    meterAssociation.Port = portName;
                    meterAssociation.SerialNumber = local.SerialNumber;
                    // Removing before adding keeps one association per port. The whole repository
                    // is then rewritten with FileMode.Create in the attribute form
                    // FetchMeterProperties reads.
                    if (repository.ContainsKey(meterAssociation.Port))
                        repository.Remove(meterAssociation.Port);
                    repository.Add(meterAssociation.Port, meterAssociation);
                    IsolatedStorageFileStream repositoryStream = new IsolatedStorageFileStream(@"SMI-Repository.txt", FileMode.Create, FileAccess.Write, machineStore);

                    XmlDocument doc = new XmlDocument();
                    XmlNode root = doc.CreateNode(XmlNodeType.Element, @"ArrayOfMeterAssociation", "");
                    doc.AppendChild(root);
                    foreach (MeterAssociation association in this.repository.Values)
                    {
                        XmlNode node = doc.CreateNode(XmlNodeType.Element, @"MeterAssociation", "");

                        XmlAttribute portAttribute = doc.CreateAttribute(@"Port");
                        portAttribute.Value = association.Port;
                        node.Attributes.Append(portAttribute);

                        XmlAttribute snAttribute = doc.CreateAttribute(@"SerialNumber");
                        snAttribute.Value = association.SerialNumber;
                        node.Attributes.Append(snAttribute);

                        root.AppendChild(node);
                    }

                    doc.Save(repositoryStream);
                    repositoryStream.Close();

                    // The hash input is the text of serial number, PCN, both registers, control
                    // sum and piece count joined with no separators, using the current culture's
                    // number format, as UTF-16 bytes. For example, "S1", "P", 10.50, 89.50, 100.00
                    // and 3 become "S1P10.5089.50100.003". The SHA-1 result is stored in
                    // `local.Hash` before serializing.
                    StringBuilder builder = new StringBuilder();
                    builder.Append(local.SerialNumber);
                    builder.Append(this.PCN);
                    builder.Append(this.AscendingRegister);
                    builder.Append(this.DescendingRegister);
                    builder.Append(this.ControlSum);
                    builder.Append(this.PieceCount);
                    byte[] inputBytes = new UnicodeEncoding().GetBytes(builder.ToString());
                    SHA1CryptoServiceProvider cryptoServiceProvider = new SHA1CryptoServiceProvider();
                    local.Hash = cryptoServiceProvider.ComputeHash(inputBytes);

                    // Overwrites the values file named after the serial number with the XML
                    // serialization of `local`, hash included.
                    IsolatedStorageFileStream valuesStream = new IsolatedStorageFileStream(local.SerialNumber + @".txt", FileMode.Create, FileAccess.Write, machineStore);
                    XmlSerializer serializer = new XmlSerializer(typeof(MeterValues));
                    serializer.Serialize(valuesStream, local);
                    valuesStream.Close();
                }
                catch (Exception ex)
                {
                    try { MyLogger.Log("Meter.PersistMeterProperties " + ex.StackTrace); }
                    catch (Exception exc) { MyLogger.Log("Meter.PersistMeterProperties Exception " + exc.Message); }
                    ExceptionHandler.Throw(ex);
                }
            }
        }
        #endregion Advanced methods

        #region Make C# events recognizable by VB6
        /// <summary>
        /// Each case stores the response value in its field and then signals the matching event, so
        /// the field is filled before a waiting request method reads it.
        /// </summary>
        internal void SetValue(ResponseMessage message)
        {
            /* The meter returns a PCN with the date as 0, it doesn't matter to us*/
            switch (message.MessageResponse)
            {
                case MessageResponse.RequestMeterParameterization:
                    // For a parameterization reply the value is a string array. A "G9" PCN uses
                    // element 2 as it is. A "P7" PCN uses element 2 with a dot inserted after two
                    // characters, and every other PCN uses element 1 that way. For example, "0312"
                    // becomes "03.12", which is version 3.12.
                    if (meter.PCN != null && meter.PCN.Substring(0,2) == "G9")  // Is this a 300C or a 400C?  
                    {
                        Version version = new Version(((string[])message.Value)[2]);
                        this.meter.FirmwareVersion = version;
                    }
                    else if (meter.PCN != null && meter.PCN.Substring(0, 2) == "P7")  // Is this a Ascent+?
                    {
                        Version version = new Version(((string[])message.Value)[2].Insert(2, "."));
                        this.meter.FirmwareVersion = version;
                    }
                    else
                    {
                        Version version = new Version(((string[])message.Value)[1].Insert(2, "."));
                        this.meter.FirmwareVersion = version;
                    }
                    this.waitForMeterParameterization.Set();
                    break;

                case MessageResponse.ResponsePCN:
                    meter.PCN = Convert.ToString(message.Value);
                    waitForPCN.Set();
                    break;

                case MessageResponse.ResponseStatus:
                    // Goes through the Status property so that enable events and alarm exceptions
                    // are processed before waitForStatus is signalled.
                    this.Status = (Status)message.Value;
                    DisplayStatus(status);
                    waitForStatus.Set();
                    break;

                case MessageResponse.ResponsePostage:
                    // The postage is always stored. Registers change only while waitingForPostage
                    // is set, and the flag is cleared at once so a repeated response cannot count
                    // twice. For example, ascending 500.00, descending 200.00 and postage 0.55
                    // become 500.55 and 199.45 with one more piece. In Batch state the batch
                    // totals grow instead.
                    postage = Convert.ToDecimal(message.Value);
                    if (waitingForPostage)
                    {
                        waitingForPostage = false;
                        if (meterState == MeterState.Batch)
                        {
                            batchPostage += postage;
                            batchCount++;
                        }
                        else
                        {
                            local.AscendingRegister += postage;
                            local.DescendingRegister -= postage;
                            local.PieceCount++;
                        }
                    }
                    waitForPostage.Set();
                    break;

                case MessageResponse.ResponseAscendingRegister:
                    meter.AscendingRegister = Convert.ToDecimal(message.Value);
                    waitForAscendingRegister.Set();
                    break;

                case MessageResponse.ResponseDescendingRegister:
                    meter.DescendingRegister = Convert.ToDecimal(message.Value);
                    waitForDescendingRegister.Set();
                    break;

                case MessageResponse.ResponseControlSum:
                    meter.ControlSum = Convert.ToDecimal(message.Value);
                    waitForControlSum.Set();
                    break;

                case MessageResponse.ResponsePieceCount:
                    meter.PieceCount = Convert.ToInt32(message.Value);
                    waitForPieceCount.Set();
                    break;

                case MessageResponse.ResponseBatchPostage:
                    batchPostage = Convert.ToDecimal(message.Value);
                    waitForBatchPostage.Set();
                    break;

                case MessageResponse.ResponseBatchCount:
                    batchCount = Convert.ToInt32(message.Value);
                    waitForBatchCount.Set();
                    break;

                case MessageResponse.ResponseHighLockValue:
                    highLockValue = Convert.ToDecimal(message.Value);
                    waitForHighLockValue.Set();
                    break;

                case MessageResponse.ResponseSerialNumber:
                    meter.SerialNumber = Convert.ToString(message.Value);
                    waitForSerialNumber.Set();
                    break;

                case MessageResponse.ResponseSoftwareVersion:
                    meter.SoftwareVersion = Convert.ToString(message.Value);
                    waitForSoftwareVersion.Set();
                    break;

                case MessageResponse.ResponseUnsolicitedMessageCapability:
                    waitForUnsolicitedMessageCapability.Set();
                    break;

                default:
                    // Any response type not listed above fails a trace assertion.
                    Trace.Assert(false, "MeterMessage()", "Invalid Message Header");
                    break;
            }
        }
        #endregion

        private void CompareRegisters()
        {
            // A serial-number mismatch adds Discrepant and raises before any register is read.
            RequestSerialNumber();
            if (meter.SerialNumber != local.SerialNumber)
            {
                RequestPCN();
                meterState |= MeterState.Discrepant;
                ExceptionHandler.Throw(new SerialNumberDiscrepancyException(meter));
            }
            RequestAscendingRegister();
            RequestDescendingRegister();
            // Both differences are positive when the meter has moved ahead of the PC's copy. For
            // example, local ascending 1000.00 against meter 1000.55 gives 0.55, and local
            // descending 500.00 against meter 499.45 also gives 0.55. They are negative when the
            // PC's copy is ahead.
            decimal ascendingDiscrepancy = meter.AscendingRegister - local.AscendingRegister;
            decimal descendingDiscrepancy = local.DescendingRegister - meter.DescendingRegister;

            if (ascendingDiscrepancy != decimal.Zero || descendingDiscrepancy != decimal.Zero)
            {
                // Any non-zero difference adds Discrepant and refreshes PCN, piece count and
                // control sum. A control-sum mismatch raises ControlSumDiscrepancyException first.
                meterState |= MeterState.Discrepant;
                RequestPCN();
                RequestPieceCount();
                RequestControlSum();
                if (meter.ControlSum != local.ControlSum)
                {
                    try { MyLogger.Log("Meter.CompareRegisters" + meter.ControlSum.ToString() + "::" + local.ControlSum.ToString()); }
                    catch (Exception exc) { MyLogger.Log("Meter.CompareRegisters Exception " + exc.Message); }
                    ExceptionHandler.Throw(new ControlSumDiscrepancyException(meter));
                }
            }

            // Only reached when the control sums agree. The ascending difference is checked before
            // the descending one, and whichever raises is stored in `discrepancy` for StateMustBe
            // to report later.
            if (ascendingDiscrepancy != decimal.Zero)
            {
                discrepancy = ascendingDiscrepancy;
                try { MyLogger.Log("Meter.CompareRegisters ascendingDiscrepancy != decimal.Zero"); }
                catch (Exception exc) { MyLogger.Log("Meter.CompareRegisters Exception " + exc.Message); }
                ExceptionHandler.Throw(new DiscrepancyException(ascendingDiscrepancy, meter));
            }

            if (descendingDiscrepancy != decimal.Zero)
            {
                discrepancy = descendingDiscrepancy;
                try { MyLogger.Log("Meter.CompareRegisters descendingDiscrepancy != decimal.Zero"); }
                catch (Exception exc) { MyLogger.Log("Meter.CompareRegisters Exception " + exc.Message); }
                ExceptionHandler.Throw(new DiscrepancyException(descendingDiscrepancy, meter));
            }
        }
    }
}
