/*
 * Runs the host's two command-line commands. The first lists every registration of the dependency
 * container; the second calls one method of a service or class by reflection, with JSON arguments,
 * and prints its result as JSON. Run dispatches on the first argument. Call finds the type and
 * starts a platform web request named after the type and method, which Run ends with null
 * afterwards. It then builds or resolves the target, tries the fitting methods until one accepts
 * the converted arguments, unwraps tasks and saves a returned stream as a download. Output goes
 * through PrintOnceResolver, which Begin resets for each result. Split turns a typed line into the
 * arguments Run takes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Valnonex.Hosting;

namespace Valnonex.Host
{
    /// <summary>The Host's two commands.</summary>
    public sealed class Commands
    {
        /// <summary>
        /// Serialization errors are marked handled, so a property that throws is left out rather
        /// than failing the whole output; enums print as names, and data rows print as their
        /// values.
        /// </summary>
        private static readonly JsonSerializerSettings OutputSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new PrintOnceResolver(),
            Formatting = Formatting.Indented,
            Error = (_, e) => e.ErrorContext.Handled = true,
            Converters = { new Newtonsoft.Json.Converters.StringEnumConverter(), new RowValuesConverter() },
        };

        private readonly DependencyContainer _container;
        private readonly List<Assembly> _assemblies;
        private readonly string _workFolder;

        /// <param name="workFolder">The folder a file named for a <see cref="Stream"/> parameter is relative to.</param>
        public Commands(DependencyContainer container, IEnumerable<Assembly> modules, string workFolder)
        {
            _container = container;
            _workFolder = workFolder;
            // The hosting assembly is added to the modules, so FindType also finds its own types.
            _assemblies = modules.Concat(new[] { typeof(DependencyContainer).Assembly }).ToList();
        }

        public int Run(string[] args)
        {
            try
            {
                // An empty args array throws IndexOutOfRangeException here, and the catch below
                // prints it as an error with exit code 1.
                if (args[0] == "list")
                {
                    foreach (var r in _container.Registrations.OrderBy(r => r.Service.FullName))
                        Console.WriteLine(r.Service.FullName + (string.IsNullOrEmpty(r.Name) ? "" : " [" + r.Name + "]"));
                    return 0;
                }
                // call needs a type and a method after it, so at least three arguments; "--new"
                // adds two more, which Call removes.
                if (args[0] == "call" && args.Length >= 3)
                {
                    try
                    {
                        object result = Call(args.Skip(1).ToList());
                        // Begin is needed before each serialization, because the printed set is
                        // kept per thread and would otherwise hold objects from an earlier call.
                        PrintOnceResolver.Begin();
                        Console.WriteLine(JsonConvert.SerializeObject(result, OutputSettings));
                    }
                    finally
                    {
                        // Runs whether Call succeeds or throws, so the request that Call started
                        // with a name is followed by a call with null.
                        Stubs.PlatformBootstrap.WebRequest(null);
                    }
                    return 0;
                }
                // Any other input prints usage and exits with 2; errors exit with 1 and success
                // with 0.
                Console.WriteLine("usage: list | call [--new <json array>] <service or class> <method> [json ...]");
                return 2;
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                // Reflection wraps the invoked method's exceptions in TargetInvocationException;
                // the loop above unwraps them, so the real type and message print.
                Console.WriteLine("error: " + ex.GetType().FullName + ": " + ex.Message);
                return 1;
            }
        }

        private object Call(List<string> args)
        {
            JArray ctorArgs = null;
            // "--new" takes a JSON array of constructor arguments, as in call --new '["a",1]' T M;
            // both tokens are removed before the type name.
            if (args[0] == "--new")
            {
                ctorArgs = JArray.Parse(args[1]);
                args = args.Skip(2).ToList();
            }
            Type type = FindType(args[0]);
            string methodName = args[1];
            // each call runs inside a web request to the server, as the web server serves it
            Stubs.PlatformBootstrap.WebRequest(type.Name + "/" + methodName);
            // Each argument is parsed as JSON, and text that is not valid JSON becomes a string
            // value, so abc works unquoted while 12 becomes a number.
            List<JToken> values = args.Skip(2).Select(ParseArgument).ToList();

            object target = null;
            // A static class is both abstract and sealed to reflection, so it gets no instance.
            bool isStatic = type.IsAbstract && type.IsSealed;
            if (!isStatic)
            {
                // The target comes from the constructor arguments first, then from the container's
                // registration, and then from the container only when no public static method of
                // that name exists; a static call on an unregistered class therefore needs no
                // instance.
                if (ctorArgs != null)
                    target = Construct(type, ctorArgs);
                else if (_container.IsRegistered(type))
                    target = _container.Get(type);
                else if (!type.GetMethods(BindingFlags.Public | BindingFlags.Static).Any(m => m.Name == methodName))
                    target = _container.Get(type);
            }

            // Without a target only static methods match; with a target, both instance and static
            // methods match.
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
            // Methods are searched on the target's runtime type; for an interface, its own
            // declared methods are added.
            IEnumerable<MethodInfo> methods = (target?.GetType() ?? type).GetMethods(flags).Concat(type.IsInterface ? type.GetMethods() : new MethodInfo[0])
                .Where(m => m.Name == methodName && Fits(m.GetParameters(), values.Count));
            // a text goes to a text parameter before it names a file for a stream
            foreach (MethodInfo method in methods.OrderBy(m => m.GetParameters().Length).ThenBy(m => m.GetParameters().Count(p => typeof(Stream).IsAssignableFrom(p.ParameterType))))
            {
                // A method whose arguments do not convert is skipped silently; if none converts,
                // the MissingMethodException below is thrown.
                if (!TryConvert(method.GetParameters(), values, out object[] converted))
                    continue;
                // An open generic method cannot be invoked without type arguments, so it is
                // skipped.
                MethodInfo callable = method.IsGenericMethodDefinition ? null : method;
                if (callable == null) continue;
                object result = callable.Invoke(callable.IsStatic ? null : target, converted);
                if (result is System.Threading.Tasks.Task task)
                {
                    // Blocks until the task ends; GetResult rethrows the task's own exception
                    // rather than an AggregateException.
                    task.GetAwaiter().GetResult();
                    PropertyInfo resultProperty = task.GetType().GetProperty("Result");
                    // The runtime type of a plain Task may be Task<VoidTaskResult>, whose Result
                    // carries nothing, so that case gives null.
                    result = resultProperty != null && resultProperty.PropertyType.Name != "VoidTaskResult" ? resultProperty.GetValue(task) : null;
                }
                if (result is Stream stream)
                    result = Download(stream, methodName);
                // Invoke writes out and ref values back into converted, so they are read from that
                // array; when there are any, the output is { result, out: [...] }.
                object[] outs = method.GetParameters().Where(p => p.ParameterType.IsByRef).Select(p => converted[p.Position]).ToArray();
                return outs.Length == 0 ? result : new { result, @out = outs };
            }
            // Reached when no method of that name both fits and converts with that many arguments.
            throw new MissingMethodException(type.FullName, methodName + " with " + values.Count + " argument(s)");
        }

        /// <summary>
        /// A stream is the body of the answer, as the web server sends it: saved as downloads/&lt;method&gt;&lt;extension of
        /// its file&gt; under the working folder, then closed; the call prints that file and its length.
        /// </summary>
        private object Download(Stream stream, string methodName)
        {
            // The extension comes from a FileStream's file name, and any other stream is saved as
            // .bin; for example, an Export method returning a MemoryStream gives
            // downloads/Export.bin.
            string file = Path.Combine("downloads", methodName + (stream is FileStream fileStream ? Path.GetExtension(fileStream.Name) : ".bin"));
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.Combine(_workFolder, "downloads"));
            using (stream)
            using (FileStream output = File.Create(Path.Combine(_workFolder, file)))
            {
                stream.CopyTo(output);
                // Length is read inside the using, before the file is closed; the printed path is
                // relative to the working folder.
                return new { File = file, output.Length };
            }
        }

        /// <summary>
        /// A method fits when every argument has a parameter and each parameter past them is
        /// optional or out; M(a, b = 1, out c) fits one or two arguments, but not zero or three.
        /// </summary>
        private static bool Fits(ParameterInfo[] parameters, int count)
            => count <= parameters.Length && parameters.Skip(count).All(p => p.IsOptional || p.ParameterType.IsByRef && p.IsOut);

        private bool TryConvert(ParameterInfo[] parameters, List<JToken> values, out object[] converted)
        {
            // One slot per parameter, including those past the given arguments.
            converted = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                // A ref or out parameter converts to its element type, for example int for ref
                // int.
                if (parameterType.IsByRef) parameterType = parameterType.GetElementType();
                if (i >= values.Count)
                {
                    // A missing argument gets the parameter's default if it is optional, and null
                    // otherwise, which is how out parameters start.
                    converted[i] = parameters[i].IsOptional ? parameters[i].DefaultValue : null;
                    continue;
                }
                // a file name for a stream: that file, relative to the working folder
                if (typeof(Stream).IsAssignableFrom(parameterType) && values[i].Type == JTokenType.String)
                {
                    // The opened stream is handed to the method; this code does not close it.
                    converted[i] = File.OpenRead(Path.Combine(_workFolder, (string)values[i]));
                    continue;
                }
                try
                {
                    // JSON null becomes null for any type. A JSON object becomes a DataRow, and an
                    // array of objects becomes one DataTable, built row by row through ToDataRow.
                    // Anything else goes through Json.NET's ToObject.
                    converted[i] = values[i].Type == JTokenType.Null ? null
                        : parameterType == typeof(System.Data.DataRow) && values[i] is JObject row ? ToDataRow(row)
                        : parameterType == typeof(System.Data.DataTable) && values[i] is JArray rows ? rows.Aggregate(new System.Data.DataTable(), (t, r) => ToDataRow((JObject)r, t).Table)
                        : values[i].ToObject(parameterType);
                }
                catch (Exception)
                {
                    // A failed conversion makes this overload unfit, and the caller moves on to
                    // the next one.
                    return false;
                }
            }
            return true;
        }

        /// <summary>A JSON object as a row of a table (a new one unless given) whose columns are its properties (text holding a GUID becomes a Guid).</summary>
        private static System.Data.DataRow ToDataRow(JObject json, System.Data.DataTable table = null)
        {
            // Columns are typed object, so each cell keeps the JSON value's own type.
            table = table ?? new System.Data.DataTable();
            // Only names that are not already columns are added, so a later row can bring a new
            // column, and earlier rows hold DBNull there.
            foreach (JProperty p in json.Properties().Where(p => !table.Columns.Contains(p.Name)))
                table.Columns.Add(p.Name, typeof(object));
            System.Data.DataRow row = table.NewRow();
            // Null becomes DBNull, and text that parses as a GUID becomes a Guid. A nested object
            // or array is not a JValue, so the cast throws, and TryConvert rejects that method.
            foreach (JProperty p in json.Properties())
                row[p.Name] = p.Value.Type == JTokenType.Null ? DBNull.Value
                    : p.Value.Type == JTokenType.String && Guid.TryParse((string)p.Value, out Guid id) ? id : ((JValue)p.Value).Value;
            table.Rows.Add(row);
            return row;
        }

        private object Construct(Type type, JArray args)
        {
            // Only constructors with exactly as many parameters as arguments are tried, so
            // optional constructor parameters must be given.
            foreach (ConstructorInfo ctor in type.GetConstructors().Where(c => c.GetParameters().Length == args.Count))
                if (TryConvert(ctor.GetParameters(), args.ToList(), out object[] converted))
                    return ctor.Invoke(converted);
            throw new MissingMethodException(type.FullName, ".ctor with " + args.Count + " argument(s)");
        }

        private static JToken ParseArgument(string text)
        {
            // Same fallback as for method arguments: text that is not valid JSON is taken as plain
            // text.
            try { return JToken.Parse(text); }
            catch (JsonReaderException) { return new JValue(text); }
        }

        private Type FindType(string name)
        {
            // An assembly whose types cannot all load still contributes those that did.
            List<Type> types = _assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => t.FullName == name || t.Name == name).ToList();
            if (types.Count == 0) throw new TypeLoadException("No type named " + name);
            // Several matches are allowed only when all of them match by full name; a short name
            // that matches two types in different namespaces is ambiguous.
            if (types.Count > 1 && types.Any(t => t.FullName != name))
                throw new AmbiguousMatchException(name + " names " + string.Join(", ", types.Select(t => t.FullName)));
            // one full name in several modules (a client's copy of a contract): the registered one
            return types.FirstOrDefault(t => _container.IsRegistered(t)) ?? types[0];
        }

        /// <summary>Splits a command line: white space separates, single or double quotes group.</summary>
        public static string[] Split(string line)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            bool inToken = false;
            foreach (char c in line)
            {
                // Inside quotes, every character but the closing quote is kept, white space
                // included. A single quote starts quoting anywhere, but a double quote only when
                // the current token is empty, so a"b stays a"b while 'x y' gives x y.
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0'; else current.Append(c);
                }
                else if (c == '\'' || c == '"' && current.Length == 0)
                {
                    quote = c; inToken = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    // inToken lets an empty quoted pair '' count as an argument, since current
                    // alone would be empty.
                    if (inToken) { parts.Add(current.ToString()); current.Clear(); inToken = false; }
                }
                else
                {
                    current.Append(c); inToken = true;
                }
            }
            // An unclosed quote keeps the rest of the line in the last argument.
            if (inToken) parts.Add(current.ToString());
            return parts.ToArray();
        }

        /// <summary>A data row prints as its values by column, not with its whole table.</summary>
        private sealed class RowValuesConverter : JsonConverter
        {
            /// <summary>
            /// Also matches types derived from DataRow.
            /// </summary>
            public override bool CanConvert(Type objectType) => typeof(System.Data.DataRow).IsAssignableFrom(objectType);

            /// <summary>
            /// Write-only: arguments become rows through ToDataRow, not through this converter.
            /// </summary>
            public override bool CanRead => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => throw new NotSupportedException();

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var row = (System.Data.DataRow)value;
                // Only column names and cell values are written, so a row does not pull its Table,
                // and through it every other row, into the output.
                serializer.Serialize(writer, row.Table.Columns.Cast<System.Data.DataColumn>().ToDictionary(c => c.ColumnName, c => row[c]));
            }
        }

        /// <summary>
        /// Prints each object of a result once: a property that reaches an object already printed (a table that
        /// many relations point at) prints its name (<see cref="object.ToString"/>) instead. A platform object
        /// prints as what names it (its type and object ID) and its fragments' values, not its schema and relations.
        /// </summary>
        private sealed class PrintOnceResolver : DefaultContractResolver
        {
            /// <summary>
            /// ThreadStatic, so each thread has its own set; it stays null, and no value is
            /// replaced by a name, until Begin runs on that thread.
            /// </summary>
            [ThreadStatic] private static HashSet<object> _printed;

            private static readonly string[] PlatformObjectNames = { "TypeName", "ObjectID", "ObjectDataSet" };

            /// <summary>Starts a result: nothing of it is printed yet.</summary>
            public static void Begin() => _printed = new HashSet<object>(new SameObject());

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
                // For platform objects only the three naming properties are kept, in that order;
                // First throws if the type lacks one of them.
                return typeof(talnerex.SPS.DataLayer.SPSObject).IsAssignableFrom(type)
                    ? PlatformObjectNames.Select(n => properties.First(p => p.PropertyName == n)).ToList() : properties;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                // Each object is recorded as its serialization starts, so a later property that
                // reaches it again prints its name instead.
                contract.OnSerializingCallbacks.Add((o, _) => _printed?.Add(o));
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Value types and sealed types are left as they are: a string property prints as
                // is, while a property typed as an unsealed class or as object is checked.
                if (!property.PropertyType.IsValueType && !property.PropertyType.IsSealed)
                    property.ValueProvider = new NameOncePrinted(property.ValueProvider);
                return property;
            }

            /// <summary>A property's value, or its name once the value was printed.</summary>
            private sealed class NameOncePrinted : IValueProvider
            {
                private readonly IValueProvider _inner;

                public NameOncePrinted(IValueProvider inner) => _inner = inner;

                public object GetValue(object target)
                {
                    object value = _inner.GetValue(target);
                    // _printed is read at each call rather than captured, so cached contracts
                    // follow the set that Begin made last.
                    return value != null && _printed != null && _printed.Contains(value) ? value.ToString() : value;
                }

                public void SetValue(object target, object value) => _inner.SetValue(target, value);
            }

            private sealed class SameObject : IEqualityComparer<object>
            {
                /// <summary>
                /// Reference equality and identity hash codes mean two equal but distinct objects
                /// both print in full, and a type's own Equals or GetHashCode is never called.
                /// </summary>
                bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);

                int IEqualityComparer<object>.GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
