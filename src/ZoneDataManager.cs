/*
 * Maps each zone to its four colors and music, filled from an inspector array at Start; before
 * then, or for unlisted zones, GetZoneData returns the default entry.
 */
using System.Collections.Generic;
using UnityEngine;

public enum Zone {
    Starting,
    Mechanical,
    Bridge,
    Storage,
    Waste
}

[System.Serializable]
public struct ZoneData {
    public Zone Zone;
    public Color Color1, Color2, Color3, Color4;

    public AudioClip Music;
}

public class ZoneDataManager : MonoBehaviour
{
    [SerializeField]
    private ZoneData[] _zoneDatas;

    [SerializeField]
    private ZoneData _defaultData;

    Dictionary<Zone, ZoneData> _zoneDataDictionary = new Dictionary<Zone, ZoneData>();

    // Start is called before the first frame update
    void Start()
    {
        foreach(var zoneData in _zoneDatas) {
            // Dictionary.Add throws on a duplicate Zone, so each zone may appear only once in the
            // array.
            _zoneDataDictionary.Add(zoneData.Zone, zoneData);
        }
    }

    // Getter
    public ZoneData GetZoneData(Zone zone) {
        if(_zoneDataDictionary.ContainsKey(zone)) {
            return _zoneDataDictionary[zone];
        }

        return _defaultData;
    }

}
