/*
 * Records the car's position and rotation on every physics step and saves them as the best run for
 * the loaded level. FixedUpdate appends one snapshot per step until the race first reaches
 * waitingForPlayers. From that point a coroutine lets recording go on for recordInterval seconds,
 * then stops it and calls WriteToFile. The file is written only under the rules in WriteToFile,
 * and PlayerPrefs keep the best car name and distance for the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CarRecorder : MonoBehaviour
{
    public const float recordInterval = 1.0f;

    List<RecordData> recordHistory;
    RoarCar car;
    float timeCount;
    int index;
    /// <summary>
    /// Set false by RecordCoroutine, which ends snapshot capture for good.
    /// </summary>
    bool record = true;
    /// <summary>
    /// Ensures the stop coroutine is started only once.
    /// </summary>
    bool recording = false;

    // Use this for initialization
    void Start()
    {
        recordHistory = new List<RecordData>();
        car = GetComponent<RoarCar>();

        timeCount = 0;
        record = true;
        recording = false;
        index = 0;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (!record)
            return;

        timeCount = GameManager.getInstance().GetTimer();

        // Snapshots keep being added after this point until the coroutine clears record.
        if (GameManager.getInstance().GetCurrentState() == GameManager.EState.waitingForPlayers && !recording)
        {
            recording = true;
            StartCoroutine(RecordCoroutine());
        }

        RecordData recordData = new RecordData();
        recordData.timeEclipse = timeCount;
        recordData.posX = transform.position.x;
        recordData.posY = transform.position.y;
        recordData.posZ = transform.position.z;
        recordData.rotW = transform.rotation.w;
        recordData.rotX = transform.rotation.x;
        recordData.rotY = transform.rotation.y;
        recordData.rotZ = transform.rotation.z;

        recordHistory.Add(recordData);
        index++;
    }

    IEnumerator RecordCoroutine()
    {
        yield return new WaitForSeconds(recordInterval);
        record = false;
        WriteToFile();
    }

    private void WriteToFile()
    {
        string roadName = Application.loadedLevelName;
        string filename = "best_" + roadName;

        float best_distance = PlayerPrefs.GetFloat("bestdistance_" + roadName, 0.0f);

        // Writes when this run went further than the stored best. It also writes when the run is
        // not better but a positive best exists and its file is missing. For example, 120 against
        // a best of 100 writes, and 0 against no stored best does not.
        bool bestRecord = (car.GetDistance() > best_distance);
        bool writeFile = bestRecord;
        if (!bestRecord && best_distance > 0.0f)
        {
            if (!File.Exists(Application.persistentDataPath + "/" + filename))
            {
                writeFile = true;
            }
        }

        if (writeFile)
        {
            MemoryStream memStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memStream);
            // Field order here must match the read order in CarRecordPlayer: count, then time,
            // position, and rotation w, x, y, z.
            writer.Write(recordHistory.Count);
            foreach (RecordData recordData in recordHistory)
            {
                writer.Write(recordData.timeEclipse);
                writer.Write(recordData.posX);
                writer.Write(recordData.posY);
                writer.Write(recordData.posZ);
                writer.Write(recordData.rotW);
                writer.Write(recordData.rotX);
                writer.Write(recordData.rotY);
                writer.Write(recordData.rotZ);
            }
            writer.Flush();
            byte[] data = memStream.ToArray();
            // If the write fails, returning here leaves PlayerPrefs unchanged, so the stored best
            // always matches a file that was written.
            if (!Save(filename, data))
            {
                return;
            }

            PlayerPrefs.SetString("bestcar_" + roadName, car.name);
            PlayerPrefs.SetFloat("bestdistance_" + roadName, car.GetDistance());
        }
    }

    /// <summary>
    /// Overwrites any existing file with the same name.
    /// </summary>
    private static bool Save(string filename, byte[] data)   // False when the file could not be written
    {
        try
        {
            File.WriteAllBytes(Application.persistentDataPath + "/" + filename, data);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
