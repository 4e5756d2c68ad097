/// <summary>
/// One sample holding a time value, a position and four rotation components.
/// </summary>
public class RecordData
{
	public float timeEclipse;
	public float posX, posY, posZ;
	public float rotW, rotX, rotY, rotZ;
}
