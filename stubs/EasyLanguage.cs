// Stands in for QuadaRoNetworkLibrary.EasyLanguage, the trading platform's EasyLanguage import.
// The platform is a host program that is not here: each call writes one line to standard output
// for each program it is told about.
using System;
using System.Collections.Generic;

namespace QuadaRoNetworkLibrary.EasyLanguage
{
    public class Services
    {
        public const int WH_APPLICATION = 8;

        public class ELProgramItems
        {
            public List<ELProgramItem> items = new List<ELProgramItem>();
        }

        public class ELProgramItem
        {
            public String name;
            public int whType;
            public int progId;
        }
    }

    public class Import
    {
        public void SetDllPath(Services services, Services.ELProgramItems programs, String dllPath)
        {
            Write("SetDllPath", programs, dllPath);
        }

        public void SetBinaryVersion(Services services, Services.ELProgramItems programs, String binaryVersion)
        {
            Write("SetBinaryVersion", programs, binaryVersion);
        }

        public void SetStrategyID(Services services, Services.ELProgramItems programs, String strategyID)
        {
            Write("SetStrategyID", programs, strategyID);
        }

        public void SetSubscriptionName(Services services, Services.ELProgramItems programs, String subscriptionName)
        {
            Write("SetSubscriptionName", programs, subscriptionName);
        }

        public void DeleteAnalysisTechnique(int whType, int progId, ref String msg)
        {
            msg = "deleted whType " + whType + " progId " + progId;
            Console.WriteLine("DeleteAnalysisTechnique whType={0} progId={1}", whType, progId);
        }

        private static void Write(String call, Services.ELProgramItems programs, String value)
        {
            foreach (var program in programs.items)
            {
                Console.WriteLine("{0} {1} whType={2} progId={3}: {4}", call, program.name, program.whType, program.progId, value);
            }
        }
    }
}
