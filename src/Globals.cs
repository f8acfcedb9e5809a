/// <summary>
/// Compile-time constants for logging, asset bundle use, debug mode, publisher settings, and the
/// client, bundle and build strings.
/// </summary>
public class Globals
{
	public const bool SHOW_LOG = false;
	public const bool IS_ASSETBUNDLE = true;
	public const bool DEBUG = false;

	public const int PUBLISHER_VERSION = 2;
	public const int PUBLISHER_NATION = 2; //0=일본, 1=한국, 2=대만, 3=중국 

	public const string CLIENT_VERSION = "35";

	public const string BUNDLE_VERSION = "86";
	public const string BUILD_DATE = "181004";
}
