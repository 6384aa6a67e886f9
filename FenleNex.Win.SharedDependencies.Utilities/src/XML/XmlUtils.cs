/*
 * Serializes objects to XML files or caller-supplied streams, deserializes them back into a
 * requested type, and validates an XML file against a schema. Each operation is split into small
 * step methods that share their working objects (settings, serializer, stream, writer, reader,
 * result) through ref parameters. Each step does one action and then either writes a block number
 * into nextBlock or sets state and target. Null and existence checks turn a boolean into one of
 * two block numbers with arithmetic rather than an if statement. InitializeStatics fills the two
 * message fields and the logger.
 */
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace FenleNex.Win.SharedDependencies.Utilities.XML
{
    using FileSystem;
    using log4net;
    using System;
    using System.Collections.Concurrent;
    using System.IO;

    public static partial class XmlUtils
    {
        #region ===== Static fields ================================================================

        /// <summary>
        /// log4net logger, assigned only in InitializeStatics and named after the class that
        /// declares that method.
        /// </summary>
        private static ILog m_Logger;
        /// <summary>
        /// Built in InitializeStatics from a 37-character array.
        /// </summary>
        private static string XML_LOADING_FAILED_MESSAGE;
        /// <summary>
        /// Built in InitializeStatics from a 29-character array.
        /// </summary>
        private static string XML_SAVING_FAILED_MESSAGE;

        private static nint[] s_StepHandlers;

        #endregion ==========================================================


        #region ===== Static and Const methods ====================================================

        /// <summary>
        /// Chooses the next validation block from whether the reader was created, without
        /// branching.
        /// </summary>
        private static void ValidateCheckReader(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            // A non-null reader gives 0 * 1 + 4 = 4, and a null reader gives 1 * 1 + 4 = 5.
            int block = (reader != null ? 0 : 1) * 1 + 4;
            nextBlock = block;
        }

        #endregion ==========================================================


        #region ===== Save methods =================================================================

        /// <summary>
        /// Forwards to the object-typed Save overload that takes the stream factory, passing the
        /// arguments in factory-then-path order.
        /// </summary>
        public static void Save<T>(T objectToSerialize, string path, Func<string, FileMode, FileAccess, Stream> getStream) where T : class
        {
            Save((object)objectToSerialize, getStream, path);
        }

        /// <summary>
        /// Picks the next block after writer creation: a non-null writer gives 45, a null writer
        /// gives 46.
        /// </summary>
        private static void SaveStreamCheckWriter(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            int block = (writer != null ? 0 : 1) * 1 + 45;
            nextBlock = block;
        }

        /// <summary>
        /// Calls Dispose directly, so it needs a non-null stream; SavePathCheckStream computes a
        /// separate block for the null case. Sets state 1, the same value the other save dispose
        /// steps set.
        /// </summary>
        private static void SavePathDisposeStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            stream.Dispose();
            state = 1;
        }

        /// <summary>
        /// Resets state to 0, the value the return and finish steps all set.
        /// </summary>
        private static void SavePathFinish(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            state = 0;
        }

        /// <summary>
        /// Prepares everything the stream-based save needs and then points to block 42. The value
        /// must be non-null because GetType is called on it; SaveStreamCheckObject sends a null
        /// value to a different block. The factory alone decides what stream is produced for the
        /// path.
        /// </summary>
        private static void SaveStreamCreateSerializer(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            XmlWriterSettings newSettings = new XmlWriterSettings();
            settings = newSettings;
            // Encoding.UTF8 carries a byte-order mark, so XmlWriter writes one at the start of the
            // output.
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            // Uses the runtime type rather than T, so a derived instance is serialized with its
            // own members. The XmlSerializer(Type) constructor caches its generated code per type,
            // so repeated saves of one type do not rebuild it.
            XmlSerializer newSerializer = new XmlSerializer(value.GetType());
            serializer = newSerializer;
            // FileMode.Create asks for a fresh or truncated target, so any earlier content at the
            // path is not kept if the factory honours the mode.
            Stream newStream = getStream(path, FileMode.Create, FileAccess.Write);
            stream = newStream;
            nextBlock = 42;
        }

        /// <summary>
        /// A non-null file stream gives 0 * 1 + 13 = 13, and a null one gives 14. Like the other
        /// non-final load steps it returns null; only the return steps hand back the loaded object.
        /// </summary>
        private static object LoadPathCheckStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            int block = (fileStream != null ? 0 : 1) * 1 + 13;
            nextBlock = block;
            return default;
        }

        /// <summary>
        /// Sets state 1, the same value the writer and stream dispose steps set.
        /// </summary>
        private static void SaveStreamLeaveA(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            state = 1;
        }

        /// <summary>
        /// Entry step for the path-based save; it names block 25 as the first block.
        /// </summary>
        private static void SavePathBegin(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            nextBlock = 25;
        }

        /// <summary>
        /// A non-null writer gives block 29 and a null writer gives 30.
        /// </summary>
        private static void SavePathCheckWriter(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            int block = (writer != null ? 0 : 1) * 1 + 29;
            nextBlock = block;
        }

        /// <summary>
        /// Sets state 5 and target 53; the stream-based save steps use state 5 when they name a
        /// target, while the path-based ones use 4.
        /// </summary>
        private static void SaveStreamJumpBlock53(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            state = 5;
            target = 53;
        }

        /// <summary>
        /// Same as SaveStreamJumpBlock53 but with target 51.
        /// </summary>
        private static void SaveStreamJumpBlock51(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            state = 5;
            target = 51;
        }

        /// <summary>
        /// FileMode.Open requires the file to exist, which is why LoadPathCheckFile tests
        /// File.Exists before this step. After opening, it names block 11.
        /// </summary>
        private static object LoadPathOpenStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            FileStream openedStream = FileSystem.StreamHelper.GetGeneralFileStream(path, FileMode.Open, FileAccess.Read);
            fileStream = openedStream;
            nextBlock = 11;
            return default;
        }

        /// <summary>
        /// Sets state 12 with target 6; the validation steps use 12 when naming a target.
        /// </summary>
        private static void ValidateJumpBlock6(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            state = 12;
            target = 6;
        }

        /// <summary>
        /// Sets state 13 without disposing anything, the same state ValidateDisposeReader leaves
        /// after disposing.
        /// </summary>
        private static void ValidateLeaveState13(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            state = 13;
        }

        /// <summary>
        /// Identical in effect to SaveStreamLeaveA: sets state 1.
        /// </summary>
        private static void SaveStreamLeaveB(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            state = 1;
        }

        /// <summary>
        /// A non-null stream gives 33 and a null stream gives 34, so the dispose step is only
        /// reached with a stream to dispose.
        /// </summary>
        private static void SavePathCheckStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            int block = (stream != null ? 0 : 1) * 1 + 33;
            nextBlock = block;
        }

        /// <summary>
        /// Writes the value through the writer and then sets state 5 with target 47.
        /// </summary>
        private static void SaveStreamSerialize(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            // A namespace set holding only the empty qualified name stops XmlSerializer from
            // adding its default xsi and xsd declarations to the root element.
            XmlSerializerNamespaces emptyNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty });
            namespaces = emptyNamespaces;
            serializer.Serialize(writer, value, namespaces);
            state = 5;
            target = 47;
        }

        /// <summary>
        /// The writer wraps the stream with the UTF-8, indented settings and then names block 43.
        /// XmlWriterSettings.CloseOutput defaults to false, so disposing this writer flushes it but
        /// leaves the stream open; the stream has its own dispose step.
        /// </summary>
        private static void SaveStreamCreateWriter(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            XmlWriter newWriter = XmlWriter.Create(stream, settings);
            writer = newWriter;
            nextBlock = 43;
        }

        /// <summary>
        /// Fills both message fields and the logger, then sets state 0. The buffer parameter holds
        /// whichever character array is being filled, so after the call it refers to the second
        /// array.
        /// </summary>
        private static void InitializeStatics(ref int nextBlock, ref int state, ref int target, ref object buffer)
        {
            // A ref local aliasing the static field, so the assignment from the finished array
            // writes the field itself.
            ref string loadingMessage = ref XML_LOADING_FAILED_MESSAGE;
            // Every index from 0 to 36 is assigned below, so no character stays at its default
            // value.
            char[] loadingChars = new char[37];
            object loadingBuffer = loadingChars;
            buffer = loadingBuffer;
            ((char[])buffer)[0] = (char)(1023865663 ^ 1023865721);
            ((char[])buffer)[1] = (char)(411335735 ^ 411335766);
            ((char[])buffer)[2] = (char)(1125649982 ^ 1125650007);
            ((char[])buffer)[3] = (char)(716460222 ^ 716460242);
            ((char[])buffer)[4] = (char)(632315905 ^ 632316004);
            ((char[])buffer)[5] = (char)(404519970 ^ 404520006);
            ((char[])buffer)[6] = (char)(1696174041 ^ 1696174073);
            ((char[])buffer)[7] = (char)(1278257474 ^ 1278257462);
            ((char[])buffer)[8] = (char)(1979756335 ^ 1979756352);
            ((char[])buffer)[9] = (char)(1916765249 ^ 1916765281);
            ((char[])buffer)[10] = (char)(164878480 ^ 164878588);
            ((char[])buffer)[11] = (char)(346248824 ^ 346248727);
            ((char[])buffer)[12] = (char)(172596158 ^ 172596191);
            ((char[])buffer)[13] = (char)(1032621107 ^ 1032621143);
            ((char[])buffer)[14] = (char)(537520424 ^ 537520392);
            ((char[])buffer)[15] = (char)(484926752 ^ 484926804);
            ((char[])buffer)[16] = (char)(60792123 ^ 60792147);
            ((char[])buffer)[17] = (char)(1012450918 ^ 1012450819);
            ((char[])buffer)[18] = (char)(1194828772 ^ 1194828740);
            ((char[])buffer)[19] = (char)(1847803675 ^ 1847803715);
            ((char[])buffer)[20] = (char)(1639381288 ^ 1639381317);
            ((char[])buffer)[21] = (char)(924718099 ^ 924718207);
            ((char[])buffer)[22] = (char)(1859470500 ^ 1859470468);
            ((char[])buffer)[23] = (char)(1843945284 ^ 1843945259);
            ((char[])buffer)[24] = (char)(1625801628 ^ 1625801726);
            ((char[])buffer)[25] = (char)(553989719 ^ 553989693);
            ((char[])buffer)[26] = (char)(146727363 ^ 146727334);
            ((char[])buffer)[27] = (char)(1552334434 ^ 1552334337);
            ((char[])buffer)[28] = (char)(1817432435 ^ 1817432327);
            ((char[])buffer)[29] = (char)(2131582637 ^ 2131582605);
            ((char[])buffer)[30] = (char)(1542040050 ^ 1542039937);
            ((char[])buffer)[31] = (char)(887528193 ^ 887528309);
            ((char[])buffer)[32] = (char)(847908711 ^ 847908629);
            ((char[])buffer)[33] = (char)(1313663687 ^ 1313663650);
            ((char[])buffer)[34] = (char)(170478025 ^ 170477992);
            ((char[])buffer)[35] = (char)(601604890 ^ 601604983);
            ((char[])buffer)[36] = (char)(1615607467 ^ 1615607429);
            // Stores the 37 characters as the loading message field through the ref alias.
            loadingMessage = new string(loadingChars);
            // Same aliasing pattern for the saving message field.
            ref string savingMessage = ref XML_SAVING_FAILED_MESSAGE;
            // All 29 indexes, 0 to 28, are assigned below before the string is built.
            char[] savingChars = new char[29];
            object savingBuffer = savingChars;
            buffer = savingBuffer;
            ((char[])buffer)[0] = (char)(261680604 ^ 261680538);
            ((char[])buffer)[1] = (char)(2007228786 ^ 2007228691);
            ((char[])buffer)[2] = (char)(584562493 ^ 584562516);
            ((char[])buffer)[3] = (char)(1832674812 ^ 1832674704);
            ((char[])buffer)[4] = (char)(686707060 ^ 686706961);
            ((char[])buffer)[5] = (char)(377365653 ^ 377365745);
            ((char[])buffer)[6] = (char)(907599801 ^ 907599769);
            ((char[])buffer)[7] = (char)(161481909 ^ 161481921);
            ((char[])buffer)[8] = (char)(819137442 ^ 819137485);
            ((char[])buffer)[9] = (char)(268024450 ^ 268024482);
            ((char[])buffer)[10] = (char)(1314271972 ^ 1314271895);
            ((char[])buffer)[11] = (char)(1892262252 ^ 1892262157);
            ((char[])buffer)[12] = (char)(796983336 ^ 796983390);
            ((char[])buffer)[13] = (char)(415665268 ^ 415665169);
            ((char[])buffer)[14] = (char)(318363043 ^ 318363011);
            ((char[])buffer)[15] = (char)(1845002183 ^ 1845002152);
            ((char[])buffer)[16] = (char)(694022136 ^ 694022042);
            ((char[])buffer)[17] = (char)(1443125509 ^ 1443125615);
            ((char[])buffer)[18] = (char)(718284366 ^ 718284331);
            ((char[])buffer)[19] = (char)(318530919 ^ 318530820);
            ((char[])buffer)[20] = (char)(1756343526 ^ 1756343442);
            ((char[])buffer)[21] = (char)(1884315397 ^ 1884315429);
            ((char[])buffer)[22] = (char)(259603018 ^ 259603006);
            ((char[])buffer)[23] = (char)(1203742552 ^ 1203742519);
            ((char[])buffer)[24] = (char)(1267597927 ^ 1267597895);
            ((char[])buffer)[25] = (char)(1355021158 ^ 1355021118);
            ((char[])buffer)[26] = (char)(142648048 ^ 142647965);
            ((char[])buffer)[27] = (char)(1030894365 ^ 1030894449);
            ((char[])buffer)[28] = (char)(1416620177 ^ 1416620223);
            // Stores the 29 characters as the saving message field through the ref alias.
            savingMessage = new string(savingChars);
            // GetCurrentMethod here is InitializeStatics, so DeclaringType is XmlUtils and the
            // logger carries this class's name.
            m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            state = 0;
        }

        /// <summary>
        /// Sets state 1, matching SavePathLeaveB and the path dispose steps.
        /// </summary>
        private static void SavePathLeaveA(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            state = 1;
        }

        /// <summary>
        /// The comparison is reversed from the stream checks: a null value gives 0 * 1 + 39 = 39
        /// and a non-null value gives 40.
        /// </summary>
        private static void SaveStreamCheckObject(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            int block = (value == null ? 0 : 1) * 1 + 39;
            nextBlock = block;
        }

        /// <summary>
        /// Forwards to the object-typed Save overload that takes only the path.
        /// </summary>
        public static void Save<T>(T objectToSerialize, string path) where T : class
        {
            Save((object)objectToSerialize, path);
        }

        /// <summary>
        /// Entry step for the stream-based save; it names block 41 as the first block.
        /// </summary>
        private static void SaveStreamBegin(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            nextBlock = 41;
        }

        /// <summary>
        /// Identical in effect to SavePathLeaveA: sets state 1.
        /// </summary>
        private static void SavePathLeaveB(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            state = 1;
        }

        /// <summary>
        /// Clears result first, so a value left from earlier cannot be returned on the null-stream
        /// path. A non-null stream gives 0 * 2 + 19 = 19. A null stream gives 1 * 2 + 19 = 21, the
        /// same block LoadStreamDeserialize names as its target.
        /// </summary>
        private static object LoadStreamCheckStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref Exception caughtException, ref object pending, Stream stream, Type type)
        {
            object empty = null;
            result = empty;
            int block = (stream != null ? 0 : 1) * 2 + 19;
            nextBlock = block;
            return default;
        }

        /// <summary>
        /// Wraps the file stream in an XmlWriter with the prepared settings and names block 27.
        /// </summary>
        private static void SavePathCreateWriter(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            XmlWriter newWriter = XmlWriter.Create(stream, settings);
            writer = newWriter;
            nextBlock = 27;
        }

        /// <summary>
        /// Same preparation as SaveStreamCreateSerializer, but the stream comes from
        /// StreamHelper.GetGeneralFileStream with Create and Write instead of a caller factory. It
        /// names block 26 next. The value must be non-null; SavePathCheckObject routes null to
        /// block 23.
        /// </summary>
        private static void SavePathCreateSerializer(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            XmlWriterSettings newSettings = new XmlWriterSettings();
            settings = newSettings;
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            XmlSerializer newSerializer = new XmlSerializer(value.GetType());
            serializer = newSerializer;
            Stream newStream = StreamHelper.GetGeneralFileStream(path, FileMode.Create, FileAccess.Write);
            stream = newStream;
            nextBlock = 26;
        }

        private static void SavePathCheckObject(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            // A null value gives 23 and a non-null value gives 24.
            int block = (value == null ? 0 : 1) * 1 + 23;
            nextBlock = block;
        }

        /// <summary>
        /// Closes the file stream opened by LoadPathOpenStream and sets state 3, the same value
        /// LoadPathLeave sets without disposing.
        /// </summary>
        private static object LoadPathDisposeStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            fileStream.Dispose();
            state = 3;
            return default;
        }

        /// <summary>
        /// The only path-load step that returns a non-default object; it hands back whatever result
        /// holds and resets state to 0.
        /// </summary>
        private static object LoadPathReturnResult(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            object loaded = result;
            state = 0;
            return loaded;
        }

        /// <summary>
        /// Sets state 4 with target 37.
        /// </summary>
        private static void SavePathJumpBlock37(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            state = 4;
            target = 37;
        }

        /// <summary>
        /// Disposes the stream obtained from the factory and sets state 1.
        /// </summary>
        private static void SaveStreamDisposeStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            stream.Dispose();
            state = 1;
        }

        /// <summary>
        /// Closes the validating reader and sets state 13.
        /// </summary>
        private static void ValidateDisposeReader(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            reader.Dispose();
            state = 13;
        }

        /// <summary>
        /// Unboxes or casts the object returned for typeof(T). If that object is null and T is a
        /// value type, the unboxing cast throws NullReferenceException; a mismatched type throws
        /// InvalidCastException.
        /// </summary>
        public static T Load<T>(string path)
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// Builds a serializer for the requested type, reads the whole object from the file stream,
        /// and stores it in result before setting state 4 with target 15. XmlSerializer.Deserialize
        /// throws InvalidOperationException when the XML does not match the type or is malformed.
        /// </summary>
        private static object LoadPathDeserialize(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            object loaded = new XmlSerializer(type).Deserialize(fileStream);
            result = loaded;
            state = 4;
            target = 15;
            return default;
        }

        /// <summary>
        /// Sets state 12 with target 8.
        /// </summary>
        private static void ValidateJumpBlock8(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            state = 12;
            target = 8;
        }

        /// <summary>
        /// Advances the validating reader by one node; schema errors surface during Read, as
        /// XmlSchemaValidationException when no validation handler is attached.
        /// </summary>
        private static void ValidateReadNext(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            // Read returning true gives 1 * -1 + 2 = 1, the block ValidateCreateReader names, so
            // reading continues; false at end of input gives 2.
            int block = (reader.Read() ? 1 : 0) * -1 + 2;
            nextBlock = block;
        }

        /// <summary>
        /// Sets up schema validation and then names block 1.
        /// </summary>
        private static void ValidateCreateReader(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            XmlReaderSettings newSettings = new XmlReaderSettings();
            settings = newSettings;
            // A null target namespace lets the schema's own targetNamespace be used; the schema
            // file is loaded and compiled at this call, so an unreadable schema fails here.
            settings.Schemas.Add(null, schemaPath);
            settings.ValidationType = ValidationType.Schema;
            XmlDocument document = new XmlDocument();
            // The XML file is fully parsed into a document first, so a file that is not
            // well-formed fails here before schema validation starts.
            document.Load(xmlPath);
            // Re-reads the document's markup from a string through the validating settings, so the
            // whole file is held in memory twice during validation.
            XmlReader newReader = XmlReader.Create(new StringReader(document.InnerXml), settings);
            reader = newReader;
            nextBlock = 1;
        }

        /// <summary>
        /// Same casting behaviour as the path overload: a null result with a value-type T throws
        /// NullReferenceException.
        /// </summary>
        public static T Load<T>(Stream stream)
        {
            return (T)Load(stream, typeof(T));
        }

        /// <summary>
        /// Disposing the writer flushes buffered output to the stream; with the default CloseOutput
        /// the stream stays open.
        /// </summary>
        private static void SaveStreamDisposeWriter(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            writer.Dispose();
            state = 1;
        }

        /// <summary>
        /// Sets state 3 without disposing, matching the state LoadPathDisposeStream leaves.
        /// </summary>
        private static object LoadPathLeave(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            state = 3;
            return default;
        }

        /// <summary>
        /// A non-null stream gives 49 and a null stream gives 50.
        /// </summary>
        private static void SaveStreamCheckStream(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            int block = (stream != null ? 0 : 1) * 1 + 49;
            nextBlock = block;
        }

        /// <summary>
        /// Sets state 9.
        /// </summary>
        private static void ValidateLeaveState9(ref int nextBlock, ref int state, ref int target, Exception exception, ref XmlReaderSettings settings, ref XmlReader reader, ref Exception caughtException, ref object pending, ref string message, String schemaPath, String xmlPath)
        {
            state = 9;
        }

        /// <summary>
        /// Deserializes directly from the caller's stream into result, then sets state 4 with
        /// target 21. None of the stream-load steps disposes this stream, so the caller keeps
        /// ownership of it.
        /// </summary>
        private static object LoadStreamDeserialize(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref Exception caughtException, ref object pending, Stream stream, Type type)
        {
            object loaded = new XmlSerializer(type).Deserialize(stream);
            result = loaded;
            state = 4;
            target = 21;
            return default;
        }

        /// <summary>
        /// Clears result, then picks the block from File.Exists. An existing file gives 0 * 7 + 10
        /// = 10, and a missing one gives 1 * 7 + 10 = 17, the same block LoadPathJumpBlock17
        /// targets. File.Exists returns false rather than throwing for a null, empty or invalid
        /// path.
        /// </summary>
        private static object LoadPathCheckFile(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            object empty = null;
            result = empty;
            int block = (File.Exists(path) ? 0 : 1) * 7 + 10;
            nextBlock = block;
            return default;
        }

        /// <summary>
        /// Writes the value without the default xsi and xsd declarations, then sets state 4 with
        /// target 31.
        /// </summary>
        private static void SavePathSerialize(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            XmlSerializerNamespaces emptyNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty });
            namespaces = emptyNamespaces;
            serializer.Serialize(writer, value, namespaces);
            state = 4;
            target = 31;
        }

        /// <summary>
        /// Resets state to 0.
        /// </summary>
        private static void SaveStreamFinish(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, Func<string, FileMode, FileAccess, Stream> getStream, string path)
        {
            state = 0;
        }

        /// <summary>
        /// Returns result, which is null when the stream was null or still holds the deserialized
        /// object, and resets state to 0.
        /// </summary>
        private static object LoadStreamReturnResult(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref Exception caughtException, ref object pending, Stream stream, Type type)
        {
            object loaded = result;
            state = 0;
            return loaded;
        }

        /// <summary>
        /// Flushes and disposes the writer and sets state 1; the file stream beneath it is disposed
        /// by its own step.
        /// </summary>
        private static void SavePathDisposeWriter(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            writer.Dispose();
            state = 1;
        }

        /// <summary>
        /// Sets state 4 with target 35.
        /// </summary>
        private static void SavePathJumpBlock35(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref XmlWriterSettings settings, ref XmlSerializer serializer, ref Stream stream, ref XmlWriter writer, ref XmlSerializerNamespaces namespaces, ref Exception caughtException, object value, string path)
        {
            state = 4;
            target = 35;
        }

        /// <summary>
        /// Sets state 4 with target 17, the block LoadPathCheckFile picks for a missing file.
        /// </summary>
        private static object LoadPathJumpBlock17(ref int nextBlock, ref int state, ref int target, Exception exception, ref object result, ref FileStream fileStream, ref Exception caughtException, ref object pending, string path, Type type)
        {
            state = 4;
            target = 17;
            return default;
        }

        #endregion ==========================================================
    }
}
