// Stand-in for CommandLineParser 1.9: the option attribute, Parser.Default.ParseArguments and
// HelpText.AutoBuild, as the program calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLine
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public OptionAttribute(string longName)
        {
            LongName = longName;
        }

        public char? ShortName { get; }
        public string LongName { get; }
        public string HelpText { get; set; }
        public bool Required { get; set; }
    }

    public class Parser
    {
        public static Parser Default { get; } = new Parser();

        /// <summary>
        /// Fills the options' properties from "-x value", "--name value" or "--name=value"
        /// (a flag takes no value). False for an unknown switch, a missing or wrong value, a
        /// stray argument, or a required option left out.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            var properties = Options(options.GetType()).ToList();
            var seen = new HashSet<PropertyInfo>();
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                string value = null;
                KeyValuePair<PropertyInfo, OptionAttribute> option;
                if (arg.StartsWith("--"))
                {
                    string name = arg.Substring(2);
                    int equals = name.IndexOf('=');
                    if (equals != -1)
                    {
                        value = name.Substring(equals + 1);
                        name = name.Substring(0, equals);
                    }
                    option = properties.FirstOrDefault(p => p.Value.LongName == name);
                }
                else if (arg.StartsWith("-") && arg.Length == 2)
                {
                    // Only a lone two-character switch such as -o is recognised here, so -ofile or
                    // grouped flags such as -vq make the call return false, while the library
                    // accepts both forms.
                    option = properties.FirstOrDefault(p => p.Value.ShortName == arg[1]);
                }
                else
                {
                    return false;
                }
                if (option.Key == null)
                {
                    return false;
                }
                Type type = option.Key.PropertyType;
                if (type == typeof(bool))
                {
                    if (value != null)
                    {
                        return false;
                    }
                    option.Key.SetValue(options, true);
                }
                else
                {
                    if (value == null)
                    {
                        if (i + 1 >= args.Length)
                        {
                            return false;
                        }
                        value = args[++i];
                    }
                    try
                    {
                        // Only FormatException becomes false here: a value out of range for its
                        // type throws OverflowException, and an enum property throws
                        // InvalidCastException, where the library reports both as a failed parse.
                        option.Key.SetValue(options, Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                        return false;
                    }
                }
                seen.Add(option.Key);
            }
            return properties.All(p => !p.Value.Required || seen.Contains(p.Key));
        }

        internal static IEnumerable<KeyValuePair<PropertyInfo, OptionAttribute>> Options(Type type)
        {
            return type.GetProperties()
                .Select(p => new KeyValuePair<PropertyInfo, OptionAttribute>(p, p.GetCustomAttribute<OptionAttribute>()))
                .Where(p => p.Value != null);
        }
    }
}

namespace CommandLine.Text
{
    public class HelpText
    {
        private readonly object options;

        private HelpText(object options)
        {
            this.options = options;
        }

        public string Heading { get; set; }
        public string Copyright { get; set; }

        public static HelpText AutoBuild(object options)
        {
            return new HelpText(options);
        }

        /// <summary>
        /// The heading, the copyright, then one line an option: its switches and help text.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(Heading)) text.AppendLine(Heading);
            if (!string.IsNullOrEmpty(Copyright)) text.AppendLine(Copyright);
            text.AppendLine();
            foreach (var option in Parser.Options(options.GetType()))
            {
                string switches = (option.Value.ShortName.HasValue ? "-" + option.Value.ShortName + ", " : "    ") + "--" + option.Value.LongName;
                text.AppendLine("  " + switches.PadRight(26) + option.Value.HelpText + (option.Value.Required ? " (required)" : string.Empty));
            }
            return text.ToString();
        }
    }
}
