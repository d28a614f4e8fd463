// STAND-IN: the state and the functions of the networked postage meter (see Program.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs.MsOneMeter
{
    /// <summary>
    /// One meter in memory: funds in cents, jobs with their postage, batch counters and scheduled
    /// tasks. Each function of FundsManager, JobManager, Scheduler and PPM reads its input element
    /// and gives the content of its output element; a function it cannot do answers an error code.
    /// </summary>
    internal sealed class Meter
    {
        private sealed class MeterError : Exception
        {
            public readonly int Code;

            public MeterError(int code, string message) : base(message)
            {
                Code = code;
            }
        }

        private sealed class Counter
        {
            public long ResettableValue, ResettablePieces, CumulativeValue, CumulativePieces;

            public object Reset()
            {
                return ResettableValue = ResettablePieces = 0;
            }
        }

        #region State

        private readonly object _sync = new object();
        private readonly TcpListener _push;
        private readonly bool _split;
        private readonly List<TcpClient> _pushClients = new List<TcpClient>();
        private readonly Dictionary<string, Func<XElement, object>> _functions;
        private readonly Dictionary<string, long> _jobs = new Dictionary<string, long>
        {
            { "Letter", 73 }, { "Large Envelope", 150 }, { "Parcel", 520 }
        };
        private readonly Dictionary<string, Counter> _counters = new Dictionary<string, Counter>();
        private readonly SortedDictionary<uint, XElement> _tasks = new SortedDictionary<uint, XElement>();
        private readonly HashSet<string> _completedActions = new HashSet<string>();
        private const string SerialNumber = "0401000001";
        private const long HighValue = 10000;
        private long _fundsUsed = 12500;
        private long _fundsAvailable = 50000;
        private string _selectedJob = "Letter";
        private string _defaultJob = "Letter";
        private string _defaultView = "Home";
        private string _weight = "0";
        private string _transactionState = "0";
        private string _uploadProgress = "0";
        private uint _pieceCount = 1;
        private uint _envStartPieceCount;
        private uint _tapeStartPieceCount;
        private uint _nextTaskId = 1;
        private int _pendingUploads;

        #endregion

        public Meter(TcpListener push, bool split)
        {
            _push = push;
            _split = split;
            _functions = new Dictionary<string, Func<XElement, object>>
            {
                { "FundsManager.setPbpTransactionInProgessState", i => _transactionState = Text(i, "state") },
                { "FundsManager.updatePbpTransactionProgressBar", i => _uploadProgress = Text(i, "percentComplete") },
                { "FundsManager.sendTransactionUploadReq", i => _pendingUploads++ },
                { "FundsManager.getMeterInfo_psdInfoZalberioSerialNumField", i => new XElement("ZalberioSerialNum", SerialNumber) },
                { "FundsManager.getMeterInfo_controlSumField", i => new XElement("controlSum", Money(_fundsUsed + _fundsAvailable)) },
                { "FundsManager.getMeterInfo_controlSumFieldRaw", i => new XElement("controlSum", _fundsUsed + _fundsAvailable) },
                { "FundsManager.getMeterFunds_FundsUsed", i => new XElement("FundsUsed", Money(_fundsUsed)) },
                { "FundsManager.getMeterFunds_FundsUsedRaw", i => new XElement("FundsUsed", _fundsUsed) },
                { "FundsManager.getMeterFunds_FundsAvailable", i => new XElement("FundsAvailable", Money(_fundsAvailable)) },
                { "FundsManager.getMeterFunds_FundsAvailableRaw", i => new XElement("FundsAvailable", _fundsAvailable) },
                { "JobManager.setWeight", i => _weight = Number(Text(i, "weigth")).ToString() },
                { "JobManager.getWeight", i => new XElement("weigth", _weight) },
                { "JobManager.setSelectedJob", i => _selectedJob = Job(Text(i, "jobName")) },
                { "JobManager.setDefaultJob", i => _defaultJob = Job(Text(i, "jobName")) },
                { "JobManager.getJobNameList", i => new XElement("jobNameList", _jobs.Keys.Select(n => new XElement("jobName", n))) },
                { "JobManager.getJobPostage", i => new XElement("postage", Money(_jobs[_selectedJob])) },
                { "JobManager.cmdAction", i => Act(Text(i, "action")) },
                { "JobManager.setPieceCount", i => _pieceCount = Number(Text(i, "pieceCount")) },
                { "JobManager.setEnvStartPieceCount", i => _envStartPieceCount = Number(Text(i, "pieceCount")) },
                { "JobManager.setTapeStartPieceCount", i => _tapeStartPieceCount = Number(Text(i, "pieceCount")) },
                { "JobManager.setDefaultView", i => _defaultView = Text(i, "viewName") },
                { "JobManager.postageEntryDone", i => _jobs[_selectedJob] = Cents(Text(i, "postage")) },
                { "JobManager.getLocalizedHighValueWarning", i => new XElement("highValueWarning", HighValueWarning(Text(i, "CultureCode"))) },
                { "JobManager.resetBatchCounter", i => CounterOf(Text(i, "counterType")).Reset() },
                { "JobManager.getMeterCounter", i => CounterData(Text(i, "counterType")) },
                { "JobManager.isActionComplete", i => new XElement("actionComplete", _completedActions.Contains(Text(i, "action"))) },
                { "JobManager.getCurrentJobInformation", i => new object[] { new XElement("jobName", _selectedJob), new XElement("postage", Money(_jobs[_selectedJob])), new XElement("pieceCount", _pieceCount) } },
                { "Scheduler.scheduleTask", i => new XElement("taskid", Schedule(i)) },
                { "Scheduler.getTaskList", i => new XElement("taskitemlist", _tasks.Select(t => new XElement("taskitem", new XElement("name", Text(t.Value, "taskname")), new XElement("id", t.Key)))) },
                { "Scheduler.getTaskByID", i => Task(Number(Text(i, "taskid"))).Elements() },
                { "Scheduler.deleteTask", i => new XElement("result", _tasks.Remove(Number(Text(i, "taskid")))) },
                { "Scheduler.deleteSystemStatusTask", i => new XElement("taskid", _tasks.Remove(Number(Text(i, "taskid")))) },
                { "Scheduler.GetCallbackNameList", i => new XElement("callbacknamelist", Callbacks()) },
                { "PPM.GetRateContext", i => RateContext() },
            };
        }

        /// <summary>
        /// Answers one request envelope: the category and function name the handler, the first
        /// child of ParamterString is its input, and the output goes back in the same shape.
        /// </summary>
        public string Answer(string request)
        {
            string transactionId = null;
            string type = null;
            try
            {
                // Each envelope comes with the byte order mark that the library's writer puts first.
                XElement envelope = XElement.Parse(request.TrimStart('\uFEFF'));
                transactionId = (string)envelope.Element("MS1ApiHeader").Element("TransactionDetails").Element("TransactionID");
                XElement apiRequest = envelope.Element("MS1ApiBody").Element("ApiRequest");
                type = (string)apiRequest.Element("RequestType");
                // The payload travels as text of the form "<![CDATA[" + xml + "]]>".
                string data = (string)apiRequest.Element("RequestData");
                XElement category = XElement.Parse(data.Substring(9, data.Length - 12)).Element("Category");
                XElement function = category.Element("Function");
                string name = (string)function.Attribute("Name");
                Func<XElement, object> handler;
                if (!_functions.TryGetValue((string)category.Attribute("Name") + "." + name, out handler))
                {
                    throw new MeterError(1, "Function not supported: " + name);
                }
                object output;
                lock (_sync)
                {
                    output = handler(function.Element("ParamterString").Elements().First());
                }
                output = output is XNode || output is IEnumerable<object> ? output : null;
                // PPM's output class alone is spelled OutPara.
                string outName = name + ((string)category.Attribute("Name") == "PPM" ? "OutPara" : "OUTPara");
                XElement answer = new XElement("Categories", new XElement("Category", category.Attributes(),
                    new XElement("Function", function.Attributes(), new XElement("ParamterString", new XElement(outName, output)))));
                return Envelope(transactionId, type, 0, string.Empty, answer);
            }
            catch (MeterError e)
            {
                return Envelope(transactionId, type, e.Code, e.Message, null);
            }
            catch (Exception e)
            {
                return Envelope(transactionId, type, 9, "Malformed request: " + e.Message, null);
            }
        }

        #region Functions

        private object Act(string action)
        {
            if (action != "print")
            {
                throw new MeterError(2, "Unknown action: " + action);
            }
            long postage = _jobs[_selectedJob];
            if (postage * _pieceCount > _fundsAvailable)
            {
                throw new MeterError(5, "Insufficient funds");
            }
            _fundsAvailable -= postage * _pieceCount;
            _fundsUsed += postage * _pieceCount;
            Counter counter = CounterOf("POSTAL");
            counter.ResettableValue += postage * _pieceCount;
            counter.CumulativeValue += postage * _pieceCount;
            counter.ResettablePieces += _pieceCount;
            counter.CumulativePieces += _pieceCount;
            _completedActions.Add(action);
            Push(new XElement("AsynchMsg", new XElement("mailrunStatus", "mailrunComplete")), _pieceCount);
            return null;
        }

        private string HighValueWarning(string cultureCode)
        {
            return string.Format("Postage above {0} ({1}). Print anyway?", Money(HighValue), cultureCode);
        }

        private object CounterData(string counterType)
        {
            Counter counter = CounterOf(counterType);
            return new XElement("COUNTER_DATA", new XElement("counterType", counterType),
                new XElement("resettableValue", Money(counter.ResettableValue)), new XElement("resettablePieceCount", counter.ResettablePieces),
                new XElement("cumValue", Money(counter.CumulativeValue)), new XElement("cumPieceCount", counter.CumulativePieces));
        }

        private Counter CounterOf(string counterType)
        {
            if (!new[] { "POSTAL", "SEAL_ONLY", "NON_POSTAL", "PERMIT" }.Contains(counterType))
            {
                throw new MeterError(2, "Unknown counter: " + counterType);
            }
            Counter counter;
            if (!_counters.TryGetValue(counterType, out counter))
            {
                _counters[counterType] = counter = new Counter();
            }
            return counter;
        }

        private uint Schedule(XElement task)
        {
            uint id = _nextTaskId++;
            task.SetElementValue("taskid", id);
            _tasks[id] = task;
            return id;
        }

        private XElement Task(uint id)
        {
            XElement task;
            if (!_tasks.TryGetValue(id, out task))
            {
                throw new MeterError(4, "No task with id " + id);
            }
            return task;
        }

        private IEnumerable<XElement> Callbacks()
        {
            string[] names = { "SystemStatus", "TransactionUpload", "FundsLow" };
            return names.Select((n, i) => new XElement("CALLBACK", new XElement("name", n), new XElement("id", i + 1)));
        }

        private object RateContext()
        {
            long postage = _jobs[_selectedJob];
            return new object[]
            {
                new XElement("weight", _weight),
                new XElement("errorSet", false),
                new XElement("kipMode", false),
                new XElement("baseRate", new XElement("value", Money(postage))),
                new XElement("totalRate", new XElement("value", Money(postage * _pieceCount))),
                new XElement("selectedPostalClass", new XElement("name", _selectedJob)),
            };
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Sends an event envelope count times, in one write, to every client of the push port,
        /// taking in the connections that are waiting first; a client that has gone is dropped.
        /// Split, the last envelope's second half follows in a write of its own 200 ms later.
        /// </summary>
        private void Push(XElement message, uint count)
        {
            while (_push.Pending())
            {
                _pushClients.Add(_push.AcceptTcpClient());
            }
            byte[] bytes = Encoding.Unicode.GetBytes(string.Concat(Enumerable.Range(0, (int)count)
                .Select(i => Envelope(Guid.NewGuid().ToString(), "AsynchMsg", 0, string.Empty, message))));
            int first = _split ? bytes.Length - bytes.Length / (int)count / 4 * 2 : bytes.Length;
            foreach (TcpClient client in _pushClients.ToArray())
            {
                try
                {
                    client.GetStream().Write(bytes, 0, first);
                    if (_split)
                    {
                        Thread.Sleep(200);
                        client.GetStream().Write(bytes, first, bytes.Length - first);
                    }
                }
                catch (Exception)
                {
                    _pushClients.Remove(client);
                    client.Close();
                }
            }
        }

        private static string Envelope(string transactionId, string type, int code, string description, XElement data)
        {
            XElement body = new XElement("MS1ApiBody", new XElement("ErrorInfo", new XElement("ErrorCode", code), new XElement("ErrorDescription", description)));
            if (data != null)
            {
                body.Add(new XElement("ApiResponse", new XElement("ResponseType", type), new XElement("ResponseData", data)));
            }
            XElement response = new XElement("MS1ApiResponse",
                new XElement("MS1ApiHeader", new XElement("TransactionDetails", new XElement("TransactionID", transactionId), new XElement("TransactionType", type))),
                body);
            return "<?xml version=\"1.0\" encoding=\"utf-16\"?>" + response.ToString(SaveOptions.DisableFormatting);
        }

        private static string Text(XElement input, string name)
        {
            return (string)input.Element(name);
        }

        private string Job(string name)
        {
            if (name == null || !_jobs.ContainsKey(name))
            {
                throw new MeterError(3, "No job named " + name);
            }
            return name;
        }

        private static uint Number(string text)
        {
            uint value;
            if (!uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                throw new MeterError(2, "Not a number: " + text);
            }
            return value;
        }

        private static long Cents(string amount)
        {
            decimal value;
            if (!decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out value) || value < 0)
            {
                throw new MeterError(2, "Not an amount: " + amount);
            }
            return (long)(value * 100);
        }

        private static string Money(long cents)
        {
            return (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
