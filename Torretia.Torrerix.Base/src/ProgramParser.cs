/*
 * Formats Chromeleon program steps into a readable table of timed events, one line per recognized
 * step, but only for modules enabled in a bit mask. The caller ORs ciParseModules_ flags into
 * m_iParsedModules and then calls TraceSteps with a flag.
 */
using System.Text;
using Dionex.Chromeleon.Symbols;

namespace Torretia.Torrerix.Base
{
    public class ProgramParser
    {
        /// <summary>
        /// The flags are distinct powers of two, so they combine: 1 | 4 = 5 enables modules 1 and
        /// 4.
        /// </summary>
        public const int ciParseModules_P1Pump = 1;
        public const int ciParseModules_MW1Det = 2;
        public const int ciParseModules_PDA1Det = 4;

        public int m_iParsedModules;

        public void TraceSteps(IProgramSteps ProgramSteps, ref StringBuilder sb, int iParsedModule)
        {
            // Every bit of iParsedModule must be set in the mask. With mask 3 and iParsedModule 2,
            // 3 & 2 = 2, so tracing runs. With iParsedModule 4 the result is 0, and the method
            // returns without touching sb.
            int iModule = m_iParsedModules & iParsedModule;
            if (iModule != iParsedModule)
                return;

            // sb is passed by ref and replaced with a new builder, so the caller's previous
            // content is not kept.
            sb = new StringBuilder("Table of timed events:\n");
            foreach (IProgramStep step in ProgramSteps)
            {
                if (step != null)
                {
                    // Each non-null step starts with its retention in minutes, to three decimals
                    // in the current culture, followed by ": ". A step of a type not handled below
                    // gets only this prefix and no newline, so the next step continues on the same
                    // line.
                    sb.Append("Retention ");
                    sb.Append(step.Retention.Minutes.ToString("F3"));
                    sb.Append(": ");

                    IPropertyAssignmentStep pStep = step as IPropertyAssignmentStep;

                    if (pStep != null)
                    {
                        // Only double and int values are written, as Owner.Property=value. Any
                        // other value type writes just the newline.
                        IDoublePropertyValue doubleVal = pStep.Value as IDoublePropertyValue;
                        IIntPropertyValue intVal = pStep.Value as IIntPropertyValue;
                        if (doubleVal != null)
                        {
                            sb.Append(doubleVal.Property.Owner.Name);
                            sb.Append(".");
                            sb.Append(doubleVal.Property.Name);
                            sb.Append("=");
                            sb.Append(doubleVal.Value.Value.ToString("F3"));
                        }
                        else if (intVal != null)
                        {
                            sb.Append(intVal.Property.Owner.Name);
                            sb.Append(".");
                            sb.Append(intVal.Property.Name);
                            sb.Append("=");
                            sb.Append(intVal.Value.Value.ToString("0"));
                        }

                        sb.Append("\n");
                    }
                    else
                    {
                        IRampStep rampStep = step as IRampStep;
                        if (rampStep != null)
                        {
                            // The ramp label follows the first prefix directly, and then a second
                            // prefix is added. A ramp at 2 minutes therefore begins "Retention
                            // 2.000: Ramp StepRetention 2.000: ".
                            sb.Append("Ramp Step");
                            RetentionTime duration = rampStep.Duration;
                            // Start and end values are read only as double property values.
                            IDoublePropertyValue startVal = rampStep.StartValue as IDoublePropertyValue;
                            IDoublePropertyValue endVal = rampStep.EndValue as IDoublePropertyValue;

                            sb.Append("Retention ");
                            sb.Append(step.Retention.Minutes.ToString("F3"));
                            sb.Append(": ");
                            sb.Append(startVal.Property.Owner.Name);
                            sb.Append(".");
                            sb.Append(startVal.Property.Name);
                            sb.Append("=");
                            sb.Append(startVal.Value.Value.ToString("F3"));
                            sb.Append(", ");
                            sb.Append(endVal.Property.Owner.Name);
                            sb.Append(".");
                            sb.Append(endVal.Property.Name);
                            sb.Append("=");
                            sb.Append(endVal.Value.Value.ToString("F3"));
                            sb.Append(", Duration=");
                            sb.Append(duration.Minutes.ToString("F3"));
                            sb.Append("\n");
                        }
                        else
                        {
                            // Broadcast and command steps print their ToString text, and latch
                            // steps print a fixed label.
                            IBroadcastStep bcastStep = step as IBroadcastStep;
                            if (bcastStep != null)
                            {
                                sb.Append(bcastStep.Broadcast.ToString());
                                sb.Append("\n");
                            }
                            else
                            {
                                ICommandStep cmdStep = step as ICommandStep;
                                if (cmdStep != null)
                                {
                                    sb.Append(cmdStep.Command.ToString());
                                    sb.Append("\n");
                                }
                                else
                                {
                                    ILatchStep latchStep = step as ILatchStep;
                                    if (latchStep != null)
                                    {
                                        sb.Append("Latch Step");
                                        sb.Append("\n");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
