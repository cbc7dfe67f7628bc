using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Aml.Engine.PLCopen;

namespace POU
{
   /// <summary>
   /// The time a step of an SFC chart starts and ends, in seconds.
   /// </summary>
   public class StepTiming
   {
      public SfcElement Step { get; set; }
      public double Start { get; set; }
      public double End { get; set; }
   }

   /// <summary>
   /// The schedule that the Gantt and Impulse views share. A step lasts the longest duration among
   /// the actions of its action block, or one second; it starts when the steps before it along the
   /// chart's connections have ended.
   /// </summary>
   public static class Schedule
   {
      static readonly Regex TimePart = new Regex(@"(\d+(?:\.\d+)?)(ms|us|ns|d|h|m|s)", RegexOptions.IgnoreCase);

      /// <summary>
      /// Reads an IEC time literal such as T#2s or TIME#1m30s; null when it is none.
      /// </summary>
      public static TimeSpan? ParseTime(string literal)
      {
         int hash = literal?.IndexOf('#') ?? -1;
         if (hash < 0)
            return null;
         string value = literal.Substring(hash + 1).Replace("_", "");
         var parts = TimePart.Matches(value).Cast<Match>().ToList();
         if (parts.Count == 0 || string.Concat(parts.Select(p => p.Value)) != value)
            return null;
         double ms = 0;
         foreach (var part in parts)
         {
            double number = double.Parse(part.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (part.Groups[2].Value.ToLowerInvariant())
            {
               case "d": ms += number * 86400000; break;
               case "h": ms += number * 3600000; break;
               case "m": ms += number * 60000; break;
               case "s": ms += number * 1000; break;
               case "ms": ms += number; break;
               case "us": ms += number / 1000; break;
               case "ns": ms += number / 1000000; break;
            }
         }
         return TimeSpan.FromMilliseconds(ms);
      }

      /// <summary>
      /// The action blocks connected to a step.
      /// </summary>
      public static IEnumerable<SfcElement> ActionBlocks(List<SfcElement> chart, SfcElement step)
      {
         return chart.Where(e => e.Kind == PLCopen_CLASSModel_TagNames.ACTIONBLOCK_TYPE && e.Inputs.Contains(step.LocalId));
      }

      /// <summary>
      /// The steps of the chart in document order with their times; empty for a pou with no SFC body.
      /// </summary>
      public static List<StepTiming> Of(Pou pou)
      {
         var chart = pou.Sfc ?? new List<SfcElement>();
         var timings = new Dictionary<SfcElement, StepTiming>();
         var steps = chart.Where(e => e.Kind == PLCopen_CLASSModel_TagNames.STEP_TYPE).ToList();
         foreach (var step in steps)
            Time(chart, step, timings, new HashSet<SfcElement>());
         return steps.Select(s => timings[s]).ToList();
      }

      static StepTiming Time(List<SfcElement> chart, SfcElement step, Dictionary<SfcElement, StepTiming> timings, HashSet<SfcElement> open)
      {
         if (timings.TryGetValue(step, out var known))
            return known;
         open.Add(step);
         // A step still open is reached again only through a loop back, which does not delay it.
         double start = PrecedingSteps(chart, step, new HashSet<SfcElement>()).Where(p => !open.Contains(p))
            .Select(p => Time(chart, p, timings, open).End).DefaultIfEmpty(0).Max();
         double duration = ActionBlocks(chart, step).SelectMany(b => b.Actions)
            .Select(a => ParseTime(a.Duration)?.TotalSeconds ?? 0).DefaultIfEmpty(0).Max();
         open.Remove(step);
         return timings[step] = new StepTiming { Step = step, Start = start, End = start + (duration > 0 ? duration : 1) };
      }

      /// <summary>
      /// The steps an element is reached from, through transitions, divergences and convergences;
      /// a connection to an element that the chart does not hold is left out.
      /// </summary>
      static IEnumerable<SfcElement> PrecedingSteps(List<SfcElement> chart, SfcElement element, HashSet<SfcElement> seen)
      {
         foreach (string id in element.Inputs)
         {
            var source = chart.FirstOrDefault(e => e.LocalId == id);
            if (source == null || !seen.Add(source))
               continue;
            if (source.Kind == PLCopen_CLASSModel_TagNames.STEP_TYPE)
               yield return source;
            else
               foreach (var step in PrecedingSteps(chart, source, seen))
                  yield return step;
         }
      }
   }
}
