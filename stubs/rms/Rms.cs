// Stand-in for the retail POS host (RMS), a host program that is not rebuilt: it does the host's
// part for the two hooks and no more. It builds a session with the members the hooks late-bind
// (Transaction with TotalDue and Tenders; each tender's Descriptor.Description, Key, AmountIn and
// AmountOut; Variable), creates the hook, calls Process(ref session) as the host does, and prints
// the tenders and the variables afterwards.
//   rms tender DESCRIPTION:KEY:AMOUNTIN:AMOUNTOUT ... [N=TEXT ...]
//   rms clear [N=TEXT ...]
// N=TEXT puts TEXT into session variable N first. The exit code is 0 when Process returns true.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RmsHost
{
    public class Descriptor
    {
        public string Description { get; set; }
    }

    public class Tender
    {
        public Descriptor Descriptor { get; set; }
        public string Key { get; set; }
        public double AmountIn { get; set; }
        public double AmountOut { get; set; }
    }

    public class Transaction
    {
        public List<Tender> Tenders { get; set; } = new List<Tender>();
        public double TotalDue => Tenders.Sum(tender => tender.AmountIn - tender.AmountOut);
    }

    public class Session
    {
        public readonly SortedDictionary<int, string> Variables = new SortedDictionary<int, string>();

        public Transaction Transaction { get; } = new Transaction();

        [IndexerName("Variable")]
        public string this[int index]
        {
            get => Variables.TryGetValue(index, out var value) ? value : "";
            set => Variables[index] = value;
        }
    }

    public static class Rms
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var session = new Session();
            foreach (var argument in args.Skip(1))
            {
                var variable = argument.Split(new[] { '=' }, 2);
                var tender = argument.Split(':');
                if (variable.Length == 2)
                    session[int.Parse(variable[0])] = variable[1];
                else
                    session.Transaction.Tenders.Add(new Tender
                    {
                        Descriptor = new Descriptor { Description = tender[0] },
                        Key = tender[1],
                        AmountIn = double.Parse(tender[2], CultureInfo.InvariantCulture),
                        AmountOut = double.Parse(tender[3], CultureInfo.InvariantCulture)
                    });
            }

            object hookSession = session;
            var result = args[0] == "clear"
                ? new MivolinTerminalRMSClear().Process(ref hookSession)
                : new MivolinTerminalRMSInterface().Process(ref hookSession);

            Console.WriteLine("Process returned " + result);
            foreach (var tender in session.Transaction.Tenders)
                Console.WriteLine("Tender {0} ({1}): AmountIn {2}, AmountOut {3}", tender.Descriptor.Description, tender.Key, tender.AmountIn, tender.AmountOut);
            foreach (var variable in session.Variables)
                Console.WriteLine("Variable {0}:\n{1}", variable.Key, variable.Value);
            return result ? 0 : 1;
        }
    }
}
