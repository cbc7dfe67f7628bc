// Prints each pou of a PLCopen XML file: its pouType, the language of its first body, its
// variables with their class and, for an SFC body, its steps.
using System;
using System.Linq;
using System.Xml.Linq;
using Aml.Engine.PLCopen;
using Aml.Engine.PLCopen.Extensions;

namespace Aml.Engine.PLCopen.Example
{
    public static class Program
    {
        /// <summary>
        /// The body's children are checked for these tags in this order, and the first one found
        /// names the language.
        /// </summary>
        static readonly string[] Languages =
        {
            PLCopen_CLASSModel_TagNames.SFC_TYPE, PLCopen_CLASSModel_TagNames.FBD_TYPE, PLCopen_CLASSModel_TagNames.LD_TYPE,
            PLCopen_CLASSModel_TagNames.ST_TYPE, PLCopen_CLASSModel_TagNames.IL_TYPE
        };

        public static int Main(string[] args)
        {
            // Exactly one argument, the file path, is expected; otherwise the program prints usage
            // and returns 1.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: <file.xml>");
                return 1;
            }
            var project = new projectType(XDocument.Load(args[0]).Root);
            // Walks project types, then the pous groups inside them, then each pou, matching
            // children by tag name.
            foreach (var types in project.types)
            foreach (var pous in types.PLCopenChildren(PLCopen_CLASSModel_TagNames.POUS_TYPE))
            foreach (pouType pou in pous.PLCopenChildren(PLCopen_CLASSModel_TagNames.POU_TYPE))
            {
                var body = pou.body.First;
                // With no body, First is null and the null-conditional check finds no tag, so the
                // language is "none".
                string language = Languages.FirstOrDefault(l => body?.PLCopenChild(l) != null) ?? "none";
                Console.WriteLine($"pou {pou.name} ({pou.pouTypeAtt}), {language}");
                if (pou.interFace.Exists)
                    foreach (variableType variable in pou.interFace.Vars())
                        Console.WriteLine($"  {variable.Node.Parent.VarClassName()} {variable.name}");
                // The null check comes first because First gives null when the pou has no body.
                if (body != null && body.SFC.Exists)
                    foreach (var step in body.SFC.PLCopenChildren(PLCopen_CLASSModel_TagNames.STEP_TYPE).Cast<stepType>())
                        Console.WriteLine($"  step {step.name}");
            }
            return 0;
        }
    }
}
