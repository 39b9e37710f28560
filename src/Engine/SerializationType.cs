/*
 * Names the formats that GameEngine.Serialize and Deserialize take; XML is the only one.
 */
namespace IxlaVel.Gaming.Engine
{
	public enum SerializationType
	{
		XML
	}
}
