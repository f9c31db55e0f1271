/// <summary>
/// Holds the submission server's base URL and path pieces, plus one PostSettings per topic whose
/// schema URL is built from that base, the topic name and a schema version.
/// </summary>
public class RadarConfig
{
    /// <summary>
    /// Every schema URL is built from this base when the class is first initialised. PlayerPrefs
    /// "RadarServerURL", when set, replaces the default server.
    /// </summary>
    public static readonly string serverURL = UnityEngine.PlayerPrefs.GetString("RadarServerURL", "https://submission-server.example/");
    public static readonly string topicPath = "kafka/topics/";
    public static readonly string getSchemaPath = "schema/subjects/";
    /// <summary>
    /// Static fields initialise in textual order, so this line must stay above the PostSettings
    /// fields, whose constructor reads it.
    /// </summary>
    public static readonly string getSchemaURL = serverURL + getSchemaPath;

    /// <summary>
    /// Every topic here asks for the "latest" schema version, not a fixed number.
    /// </summary>
    public static readonly PostSettings PS_PDQ5 = new PostSettings("thincit_pdq5", "latest");
    public static readonly PostSettings PS_CodeBreaker = new PostSettings("thincit_code_breaker", "latest");
    public static readonly PostSettings PS_Trails = new PostSettings("thincit_trails", "latest");
    public static readonly PostSettings PS_SymbolCheck = new PostSettings("thincit_symbol_check", "latest");
    public static readonly PostSettings PS_Spotter = new PostSettings("thincit_spotter", "latest");

    public static readonly string schemasFilePath = "RadarSchemas/";

    public struct PostSettings
    {
        public readonly string topicName;
        public readonly string getSchemaUrl;

        public PostSettings(string topicName, string schemaVersion)
        {
            this.topicName = topicName;
            // For PS_Trails this gives serverURL +
            // "schema/subjects/thincit_trails-value/versions/latest".
            this.getSchemaUrl = getSchemaURL + topicName + "-value/versions/" + schemaVersion;

        }
    }
}
