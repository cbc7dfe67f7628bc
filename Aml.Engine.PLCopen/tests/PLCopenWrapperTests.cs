/*
 * Checks the PLCopen wrappers and their XElement extensions against one sample project read from
 * Sample.xml beside the test binaries. Pous() is the shared entry point. It wraps the root as a
 * project and walks types, pous and pou to give the tests the two POUs, an ST one named Counter
 * and an SFC one named Batch. The tests then check reading through the wrappers, the indexers of
 * the wrapped sequences, the factory that picks a wrapper class by tag, and lookups by id and by
 * owning POU.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aml.Engine.PLCopen.Extensions;
using Xunit;

namespace Aml.Engine.PLCopen.Tests
{
    public class PLCopenWrapperTests
    {
        /// <summary>
        /// Loaded once and shared by every test, so the tests only read it and never change it.
        /// </summary>
        static readonly XDocument Sample = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Sample.xml"));

        /// <summary>
        /// Each call builds new wrappers over the same elements. The cast to pouType holds only if
        /// PLCopenChildren already hands back pouType wrappers for pou elements.
        /// </summary>
        static pouType[] Pous() => new projectType(Sample.Root).types.First
            .PLCopenChild("pous").PLCopenChildren("pou").Cast<pouType>().ToArray();

        [Fact]
        public void PousAreReadWithLanguagesVariablesAndSteps()
        {
            var pous = Pous();
            Assert.Equal(new[] { "Counter", "Batch" }, pous.Select(p => p.name));
            Assert.True(pous[0].Node.IsSTPou());
            Assert.True(pous[1].Node.IsSFCPou());
            Assert.False(pous[1].Node.IsSTPou());
            var vars = pous[0].interFace.Vars().Cast<variableType>().ToArray();
            Assert.Equal(new[] { "Enable", "Count", "Last" }, vars.Select(v => v.name));
            // A variable's parent is its var section, so the section's class name gives the order
            // input, output, local.
            Assert.Equal(new[] { "input", "output", "local" }, vars.Select(v => v.Node.Parent.VarClassName()));
            Assert.True(vars[0].Node.IsInputVariable());
            var steps = pous[1].body.First.SFC.PLCopenChildren("step").Cast<stepType>();
            Assert.Equal(new[] { "Start", "Fill", "Heat", "Done" }, steps.Select(s => s.name));
        }

        [Fact]
        public void SequenceIndexersAndIndexOf()
        {
            var local = Pous()[1].interFace.localVars.First.variable;
            Assert.Equal(3, local.Count);
            Assert.Equal("Heater", local[1].name);
            Assert.Equal("Lamp", local.Last.name);
            // Out-of-range access gives null rather than throwing: with Count 3, At(3) is one past
            // the end.
            Assert.Null(local.At(3));
            Assert.Null(local[-1]);
            // Indexes are zero-based, so the last of three items is at 2.
            Assert.Equal(2, local.IndexOf(local.Last));
            // A variable taken from Counter's local list is not in Batch's list, so the expected
            // index is -1.
            Assert.Equal(-1, local.IndexOf(Pous()[0].interFace.localVars.First.variable.First));
            // The tuple indexer matches by attribute name and value, and gives null when no item
            // matches.
            Assert.Equal("Heater", local[("name", "Heater")].name);
            Assert.Null(local[("name", "Pump")]);
        }

        [Fact]
        public void UnknownTagCannotBeWrapped()
        {
            Assert.IsType<pouType>(Pous()[0].Node.CreatePLCopenWrapper());
            Assert.IsType<variablesType>(Pous()[0].interFace.Node.Elements().First().CreatePLCopenWrapper());
            // A tag with no wrapper class is rejected with an exception instead of a plain
            // wrapper.
            Assert.Throws<ArgumentException>(() => new XElement("unknown").CreatePLCopenWrapper());
        }

        [Fact]
        public void ElementsAreFoundByIdAndPou()
        {
            Assert.Equal("Count", (string)Sample.Root.FindVariableWithId("V2").Attribute("name"));
            Assert.Null(Sample.Root.FindVariableWithId("V9"));
            Assert.Equal("Batch", (string)Sample.Root.FindPOUWithId("P2").Attribute("name"));
            var step = Sample.Descendants().First(e => e.IsStep());
            Assert.Equal("Batch", step.Pou().name);
            // A direct child of the project root has no pou ancestor, so Pou() is expected to give
            // null.
            Assert.Null(Sample.Root.Elements().First().Pou());
        }
    }
}
