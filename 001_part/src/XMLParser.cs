/// <summary>
/// The XML reader of JALVANEXConfigXML. Its one caller builds it and reads nothing from it.
/// </summary>
public class XMLParser
{
}
