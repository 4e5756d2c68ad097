/*
 * Replays a saved best run as a ghost car from a binary file in persistent data named after the
 * loaded level. Start loads every record and places the car at the first one, or destroys the
 * object when nothing was loaded. FixedUpdate follows the race timer and picks the next record as
 * a target. Update blends the transform toward that target each frame. The record layout matches
 * what CarRecorder writes.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class CarRecordPlayer : MonoBehaviour
{
    public GameObject polerText;

    List<RecordData> recordHistory;
    float timeCount;
    /// <summary>
    /// Position in recordHistory where the search for the next target begins; it only moves
    /// forward.
    /// </summary>
    int index;

    Vector3 curPosition;
    Vector3 lastPosition;

    Quaternion curRotation;
    Quaternion lastRotation;

    /// <summary>
    /// Blend factor for Update's lerps. It is reset to 0 whenever FixedUpdate picks a new target.
    /// </summary>
    float deltaTimeCount;

    // Use this for initialization
    void Start()
    {
        recordHistory = new List<RecordData>();
        timeCount = 0;
        index = 0;

        ReadFromFile();

        if (recordHistory.Count == 0)
        {
            Destroy(gameObject);
        }
        else
        {
            RecordData data = recordHistory[0];
            transform.position = new Vector3(data.posX, data.posY, data.posZ);
            transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
        }

        curRotation = transform.rotation;
        lastRotation = transform.rotation;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        timeCount = GameManager.getInstance().GetTimer();

        if (recordHistory.Count == 0)
            return;

        // Picks the first record at or after timer + 10 fixed steps. Each pick restarts the blend
        // from the car's current pose, so the ghost chases a point slightly ahead in time.
        for (int i = index; i < recordHistory.Count; ++i)
        {
            if (recordHistory[i].timeEclipse >= (timeCount + 10 * Time.deltaTime))
            {
                index = i;
                
                RecordData data = recordHistory[index];
                curPosition = new Vector3(data.posX, data.posY, data.posZ);
                lastPosition = transform.position;

                curRotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
                lastRotation = transform.rotation;

                deltaTimeCount = 0.0f;
                break;
            }
        }
    }

    void Update()
    {
        if (recordHistory.Count == 0)
            return;

        // The text object is hidden only while the race is in waitingStart.
        polerText.SetActive(!(GameManager.getInstance().GetCurrentState() == GameManager.EState.waitingStart));

        // Vector3.Lerp and Quaternion.Lerp clamp t to 1, so at a rate of 4.25 per second the
        // target is reached after about 0.24 s unless a new one is picked first.
        deltaTimeCount += Time.deltaTime * 4.25f;

        transform.position = Vector3.Lerp(lastPosition, curPosition, deltaTimeCount);
        transform.rotation = Quaternion.Lerp(lastRotation, curRotation, deltaTimeCount);
    }

    private void ReadFromFile()
    {
        string roadName = Application.loadedLevelName;
        string filename = "best_" + roadName;

        byte[] reloadData = Load(filename);
        if (null == reloadData)
            return;

        // The layout is an int count followed by 8 floats per record: time, position x, y, z, then
        // rotation w, x, y, z. For example, 100 records take 4 + 100 × 32 = 3204 bytes. If reading
        // throws, for example on a truncated file, the list stays empty because it is replaced
        // only after the full loop.
        try
        {
            using (MemoryStream memStream = new MemoryStream(reloadData))
            using (BinaryReader reader = new BinaryReader(memStream))
            {
                int count = reader.ReadInt32();
                List<RecordData> records = new List<RecordData>();
                for (int i = 0; i < count; ++i)
                {
                    RecordData data = new RecordData();
                    data.timeEclipse = reader.ReadSingle();
                    data.posX = reader.ReadSingle();
                    data.posY = reader.ReadSingle();
                    data.posZ = reader.ReadSingle();
                    data.rotW = reader.ReadSingle();
                    data.rotX = reader.ReadSingle();
                    data.rotY = reader.ReadSingle();
                    data.rotZ = reader.ReadSingle();
                    records.Add(data);
                }
                recordHistory = records;
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Returns the file's bytes, or null when the file is missing or reading throws.
    /// </summary>
    private static byte[] Load(string filename)
    {
        try
        {
            string fileAddress = Application.persistentDataPath + "/" + filename;
            if (File.Exists(fileAddress))
            {
                return File.ReadAllBytes(fileAddress);
            }
        }
        catch
        {
            
        }
        return null;
    }
}
