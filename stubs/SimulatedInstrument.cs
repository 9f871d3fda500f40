// Stand-in: a simulated instrument that stands in for the instruments and their host drivers
// (IObt, IM9430xDutDriver, IInstrument and IDirectIO), so that every driver runs without hardware.
// It keeps the settings it is sent and answers queries from them; what an instrument measures or
// reports itself comes from the replies, options and readings that its user gives it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Agilent.Etms.Drivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Stubs
{
    public class SimulatedInstrument : IObt, IM9430xDutDriver, IInstrument, IDirectIO
    {
        private static readonly Regex NumberWithUnit = new Regex(
            @"^([-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)\s*(GHz|MHz|kHz|Hz|ms|us|s|dBm|dB|mV|V)$",
            RegexOptions.IgnoreCase);

        // Power of ten that takes each unit to its base unit (Hz, s, dBm or dB, V).
        private static readonly Dictionary<string, int> UnitExponents = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "GHz", 9 }, { "MHz", 6 }, { "kHz", 3 }, { "Hz", 0 }, { "s", 0 }, { "ms", -3 }, { "us", -6 },
            { "dBm", 0 }, { "dB", 0 }, { "mV", -3 }, { "V", 0 }
        };

        private readonly Dictionary<string, string> mSettings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Queue<string>> mReplies = new Dictionary<string, Queue<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Queue<string> mPendingAnswers = new Queue<string>();
        private readonly Dictionary<string, int> mLatches = new Dictionary<string, int>();
        private readonly HashSet<string> mLockedLatches = new HashSet<string>();
        private readonly HashSet<string> mOptions;

        public SimulatedInstrument(string modelNumber, params string[] options)
        {
            ModelNumber = modelNumber;
            mOptions = new HashSet<string>(options);
            TimeOut_ms = 5000;
        }

        /// <summary>Every command and query sent, in order.</summary>
        public List<string> Commands { get; } = new List<string>();

        /// <summary>Every latch write, in order.</summary>
        public List<KeyValuePair<string, int>> LatchWrites { get; } = new List<KeyValuePair<string, int>>();

        /// <summary>Analog bus readings by name.</summary>
        public Dictionary<string, double> AbusReadings { get; } = new Dictionary<string, double>();

        public string ModelNumber { get; private set; }

        public int TimeOut_ms { get; set; }

        public IDirectIO InstrumentDirectIO
        {
            get { return this; }
        }

        /// <summary>
        /// Gives the answers to a query that the instrument measures or reports itself. They are
        /// given out in order, and the last one is repeated.
        /// </summary>
        public void Reply(string query, params string[] answers)
        {
            mReplies[Normalize(query)] = new Queue<string>(answers);
        }

        public void WriteDevice(string command)
        {
            Commands.Add(command);
            string text = Normalize(command);
            int space = text.IndexOfAny(new[] { ' ', '\t' });
            string header = space < 0 ? text : text.Substring(0, space);
            if (header.EndsWith("?"))
            {
                string answer = Answer(text);
                if (answer != null)
                    mPendingAnswers.Enqueue(answer);
            }
            else if (space >= 0)
            {
                mSettings[header] = ToBaseUnit(text.Substring(space + 1).Trim());
            }
        }

        public string QueryDevice(string query)
        {
            Commands.Add(query);
            string answer = Answer(Normalize(query));
            if (answer == null)
                throw new TimeoutException("No answer to " + query);
            return answer;
        }

        public void QueryDevice(string query, out double value)
        {
            value = double.Parse(QueryDevice(query), CultureInfo.InvariantCulture);
        }

        public void QueryDevice(string query, out int value)
        {
            value = int.Parse(QueryDevice(query), CultureInfo.InvariantCulture);
        }

        public string ReadDevice()
        {
            if (mPendingAnswers.Count == 0)
                throw new TimeoutException("Nothing to read");
            return mPendingAnswers.Dequeue();
        }

        public void Clear()
        {
            mPendingAnswers.Clear();
        }

        public void OperationComplete()
        {
            QueryDevice("*OPC?");
        }

        public bool OptionPresent(string option)
        {
            return mOptions.Contains(option);
        }

        public double ReadAbus(string name, int average, double min, double max)
        {
            double reading;
            if (!AbusReadings.TryGetValue(name, out reading))
                throw new TimeoutException("No reading on analog bus " + name);
            return reading;
        }

        public void UnlockLatch(string latch)
        {
            mLockedLatches.Remove(latch);
        }

        public void LockLatch(string latch)
        {
            mLockedLatches.Add(latch);
        }

        public void WriteLatch(string latch, int value)
        {
            if (mLockedLatches.Contains(latch))
                throw new InvalidOperationException("Latch " + latch + " is locked");
            mLatches[latch] = value;
            LatchWrites.Add(new KeyValuePair<string, int>(latch, value));
        }

        public int ReadLatch(string latch)
        {
            int value;
            if (!mLatches.TryGetValue(latch, out value))
                throw new InvalidOperationException("Latch " + latch + " holds no value");
            return value;
        }

        private static string Normalize(string text)
        {
            return text.Trim().TrimStart(':');
        }

        // The answer to a query: a stored setting, else the user's reply; null when there is none.
        private string Answer(string query)
        {
            if (query == "*OPC?")
                return "1";
            string setting;
            if (query.EndsWith("?") && mSettings.TryGetValue(query.TrimEnd('?'), out setting))
                return setting;
            Queue<string> replies;
            if (!mReplies.TryGetValue(query, out replies) || replies.Count == 0)
                return null;
            return replies.Count > 1 ? replies.Dequeue() : replies.Peek();
        }

        private static string ToBaseUnit(string value)
        {
            if (value.Equals("ON", StringComparison.OrdinalIgnoreCase))
                return "1";
            if (value.Equals("OFF", StringComparison.OrdinalIgnoreCase))
                return "0";
            Match match = NumberWithUnit.Match(value);
            if (!match.Success)
                return value;
            double number = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            int exponent = UnitExponents[match.Groups[2].Value];
            number = exponent >= 0 ? number * Math.Pow(10, exponent) : number / Math.Pow(10, -exponent);
            return number.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
