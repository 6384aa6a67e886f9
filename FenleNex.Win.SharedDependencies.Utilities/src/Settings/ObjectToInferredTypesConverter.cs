/*
 * Converts JSON values read as object into CLR values chosen by token type: strings, longs when
 * the number fits and doubles when not, booleans, null, and cloned JsonElement values for objects,
 * arrays and any other token. Read runs a loop that picks a static step by state number. The steps
 * share Read's locals through ref parameters and steer the loop by setting the next state, or by
 * setting an action that returns, enters the document disposal block or leaves it. On the document
 * path the root is cloned before the document is disposed, and the clone is returned last. Write
 * passes the value back to JsonSerializer under its runtime type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenleNex.Win.SharedDependencies.Utilities.Settings;

public partial class ObjectToInferredTypesConverter : JsonConverter<object> {
  /// <summary>
  /// Each step takes every local of Read by ref, so a value one step stores (the parsed document,
  /// the read long, the clone) is there for a later step; Read always passes null for exception.
  /// </summary>
  private delegate object Step(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader);

  /// <summary>
  /// Runs the steps by their state numbers. Action 22 returns the step's value, action 21 leaves
  /// the document block through its finally (state 11), and action 23 ends that finally at
  /// leaveTarget.
  /// </summary>
  public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
    // State 0 starts at token dispatch; leaveTarget records where to continue once the disposal
    // block ends.
    int state = 0, action = 0, leaveTarget = 0;
    JsonTokenType tokenType = default;
    long longValue = 0;
    JsonDocument document = null;
    JsonElement rootElement = default;
    object result = null;
    while (true) {
      Step step = state switch {
        0 => DispatchOnTokenType,
        5 => ReturnInt64,
        6 => ReturnDouble,
        9 => ParseDocument,
        10 => CloneRootElement,
        11 => CheckDocumentForDisposal,
        12 => DisposeDocument,
        13 => EndFinally,
        14 => ReturnClonedElement,
        15 => ReturnString,
        16 => TryReadInt64,
        17 => ReturnTrue,
        18 => ReturnFalse,
        19 => ReturnNull,
        _ => EnterDocumentBlock // 20: an object, an array or any other token
      };
      // Resetting action matters: after action 21 moves to state 11, CheckDocumentForDisposal sets
      // no action, and a leftover 21 would send the loop back to 11 forever.
      action = 0;
      // The returned value is ignored unless the step set action 22.
      var value = step(ref state, ref action, ref leaveTarget, null, ref tokenType, ref longValue, ref document, ref rootElement, ref result, ref reader);
      if (action == 22) return value;
      if (action == 21) state = 11;
      if (action == 23) state = leaveTarget;
    }
  }

  public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options) {
    int state = 0, action = 0, leaveTarget = 0;
    // WriteValue only resets action; state and leaveTarget are passed but never read.
    WriteValue(ref state, ref action, ref leaveTarget, writer, value, options);
  }
  private static object CloneRootElement(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    var root = document.RootElement;
    rootElement = root;
    // Clone gives an element that does not depend on the document, which is disposed before the
    // element is returned.
    var clone = rootElement.Clone();
    result = clone;
    // Action 21 sends Read to state 11, and leaveTarget 14 makes it return result once the
    // disposal check is done.
    action = 21;
    leaveTarget = 14;
    object value = default;
    return value;
  }
  private static object ReturnTrue(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    var value = true;
    action = 22;
    return value;
  }
  private static object ParseDocument(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // ParseValue reads the whole current value, including nested content, and leaves the reader on
    // its last token as a converter must.
    var parsed = JsonDocument.ParseValue(ref reader);
    document = parsed;
    state = 10;
    object value = default;
    return value;
  }
  private static object EndFinally(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    action = 23;
    object value = default;
    return value;
  }
  private static object DispatchOnTokenType(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    var current = reader.TokenType;
    tokenType = current;
    // JsonTokenType String through Null are 7 through 11, so they map to 0 through 4 here.
    var next = (byte) tokenType - 7;
    // In range, next + 15 gives 15 to 19, e.g. Number 8 gives 1 and then 16. Out of range, next -
    // (next - 5) is 5, so every other token gives 20: StartObject 1 gives -6, which is above 4 as
    // uint, and then 20.
    next = next - (next - 5) * ((uint) next > 4u ? 1 : 0) + 15;
    state = next;
    object value = default;
    return value;
  }
  private static object ReturnString(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // Returns the unescaped string value.
    var value = reader.GetString();
    action = 22;
    return value;
  }
  private static object CheckDocumentForDisposal(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // A non-null document goes to 12 to be disposed; null goes to 13, which leaves the block
    // without disposing.
    int offset; if (document != null) offset = 0; else { 
      offset = 1; }
    var next = offset * 1 + 12;
    state = next;
    object value = default;
    return value;
  }
  private static object EnterDocumentBlock(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    state = 9;
    object value = default;
    return value;
  }
  private static object ReturnDouble(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // Reached only after TryGetInt64 failed, so the value has a fraction or lies outside the long
    // range.
    var value = reader.GetDouble();
    action = 22;
    return value;
  }
  private static object ReturnFalse(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    var value = false;
    action = 22;
    return value;
  }
  private static void WriteValue(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, Utf8JsonWriter writer, object value, JsonSerializerOptions options) {
    // Using the runtime type writes the value with the converter for that type; null is written as
    // object.
    JsonSerializer.Serialize(writer, value, value?.GetType() ?? typeof(object), options);
    action = 0;
  }
  private static object ReturnClonedElement(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // result holds the clone stored by CloneRootElement.
    var value = result;
    action = 22;
    return value;
  }
  private static object DisposeDocument(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    document.Dispose();
    // Action 23 makes Read continue at leaveTarget, which is 14.
    action = 23;
    object value = default;
    return value;
  }
  private static object ReturnInt64(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // Returned boxed as long, not int, whatever the size of the number.
    var value = longValue;
    action = 22;
    return value;
  }
  private static object ReturnNull(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // A JSON null token yields a null object.
    action = 22;
    return null;
  }
  private static object TryReadInt64(scoped ref int state, scoped ref int action, scoped ref int leaveTarget, System.Exception exception, scoped ref JsonTokenType tokenType, scoped ref long longValue, scoped ref JsonDocument document, scoped ref JsonElement rootElement, scoped ref object result, scoped ref Utf8JsonReader reader) {
    // TryGetInt64 fails on values such as 3.5 or 9223372036854775808, which then go to state 6 and
    // are read as double; on success the long is kept in longValue for state 5.
    int offset; if (reader.TryGetInt64(out longValue)) offset = 0; else { 
      offset = 1; }
    var next = offset * 1 + 5;
    state = next;
    object value = default;
    return value;
  }
}
