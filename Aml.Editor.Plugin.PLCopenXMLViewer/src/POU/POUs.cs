using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Aml.Engine.PLCopen;
using Aml.Engine.PLCopen.Extensions;

namespace POU
{
   /// <summary>
   /// The pous of the loaded PLCopenXML document, shared by every view.
   /// </summary>
   public class POUs
   {
      public static POUs Instance { get; } = new POUs();

      public List<Pou> Collection { get; } = new List<Pou>();

      /// <summary>
      /// Adds one entry for each pou of the document, read through the PLCopen wrappers.
      /// </summary>
      public void Load(XmlDocument plcDoc)
      {
         var document = XDocument.Load(new XmlNodeReader(plcDoc));
         Collection.AddRange(document.Descendants().Where(e => e.IsPou()).Select(e => new Pou(new pouType(e))));
      }
   }

   /// <summary>
   /// One pou: its name, type, the language of its first body, its variables, its ST or IL text
   /// and its SFC chart.
   /// </summary>
   public class Pou
   {
      static readonly string[] Languages =
      {
         PLCopen_CLASSModel_TagNames.SFC_TYPE, PLCopen_CLASSModel_TagNames.FBD_TYPE, PLCopen_CLASSModel_TagNames.LD_TYPE,
         PLCopen_CLASSModel_TagNames.ST_TYPE, PLCopen_CLASSModel_TagNames.IL_TYPE
      };

      public Pou(pouType pou)
      {
         Name = pou.name;
         PouType = pou.pouTypeAtt;
         if (pou.interFace.Exists)
            Variables = pou.interFace.Vars().Cast<variableType>().Select(v => new Variable(v)).ToList();
         var body = pou.body.First;
         if (body == null)
            return;
         Language = Languages.FirstOrDefault(l => body.PLCopenChild(l) != null);
         Text = body.ST.Exists ? body.ST.Node.Value : body.IL.Exists ? body.IL.Node.Value : null;
         if (body.SFC.Exists)
            Sfc = body.SFC.Node.Elements().Select(e => new SfcElement(e)).ToList();
      }

      public string Name { get; }
      public string PouType { get; }
      public string Language { get; }
      public List<Variable> Variables { get; } = new List<Variable>();
      public string Text { get; }

      /// <summary>
      /// The elements of the SFC body in document order, or null when the body is not SFC.
      /// </summary>
      public List<SfcElement> Sfc { get; }
   }

   /// <summary>
   /// A variable of a pou's interface with its group (input, output, local …).
   /// </summary>
   public class Variable
   {
      public Variable(variableType variable)
      {
         Name = variable.name;
         Group = variable.Node.Parent.VarClassName();
         var type = variable.type.Node?.Elements().FirstOrDefault();
         Type = type == null ? null : (string)type.Attribute("name") ?? type.Name.LocalName;
         InitialValue = (string)variable.Node.Descendants().FirstOrDefault(e => e.Name.LocalName == "simpleValue")?.Attribute("value");
         Documentation = variable.Node.Elements().FirstOrDefault(e => e.Name.LocalName == "documentation")?.Value.Trim();
      }

      public string Name { get; }
      public string Group { get; }
      public string Type { get; }
      public string InitialValue { get; }
      public string Documentation { get; }
   }

   /// <summary>
   /// An element of an SFC body: step, transition, divergence, convergence or action block, with
   /// its position, size and the elements it is connected from.
   /// </summary>
   public class SfcElement
   {
      public SfcElement(XElement element)
      {
         Kind = element.Name.LocalName;
         LocalId = (string)element.Attribute("localId");
         Name = (string)element.Attribute("name");
         IsInitial = (bool?)element.Attribute("initialStep") ?? false;
         Width = (int?)element.Attribute("width") ?? 0;
         Height = (int?)element.Attribute("height") ?? 0;
         var position = element.Elements().FirstOrDefault(e => e.Name.LocalName == "position");
         X = (int?)position?.Attribute("x") ?? 0;
         Y = (int?)position?.Attribute("y") ?? 0;
         Inputs = element.Elements().Where(e => e.Name.LocalName == "connectionPointIn").Elements()
            .Where(e => e.Name.LocalName == "connection").Select(e => (string)e.Attribute("refLocalId")).ToList();
         var condition = element.Elements().FirstOrDefault(e => e.Name.LocalName == "condition");
         Condition = condition?.Descendants().FirstOrDefault(e => e.Name.LocalName == "reference")?.Attribute("name")?.Value
                     ?? condition?.Value.Trim();
         Actions = element.Elements().Where(e => e.IsAction()).Select(e => new SfcAction(e)).ToList();
      }

      /// <summary>
      /// The tag of the element, one of PLCopen_CLASSModel_TagNames.
      /// </summary>
      public string Kind { get; }
      public string LocalId { get; }
      public string Name { get; }
      public bool IsInitial { get; }
      public int X { get; }
      public int Y { get; }
      public int Width { get; }
      public int Height { get; }
      public List<string> Inputs { get; }
      public string Condition { get; }
      public List<SfcAction> Actions { get; }
   }

   /// <summary>
   /// An action of an action block: its qualifier, the variable or action it names and its
   /// duration as written.
   /// </summary>
   public class SfcAction
   {
      public SfcAction(XElement action)
      {
         Qualifier = (string)action.Attribute("qualifier") ?? "N";
         Duration = (string)action.Attribute("duration");
         Name = (string)action.Elements().FirstOrDefault(e => e.Name.LocalName == "reference")?.Attribute("name");
      }

      public string Qualifier { get; }
      public string Name { get; }
      public string Duration { get; }
   }
}
