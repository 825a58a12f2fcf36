/*
 * Feeds material shaders with the player position, the five registered lights nearest to it,
 * threshold values and an eight-colour palette. Lights are added and removed by Transform and
 * stamped with their registration time. Each Update re-sorts them by distance to this object and
 * writes the same values to every material in _materials. UpdateThresholds and SetPalette push
 * their values only when called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector4 = UnityEngine.Vector4;

public class ShaderManager : MonoBehaviour
{
    [SerializeField] private float _t1min;
    [SerializeField] private float _t1max;
    [SerializeField] private float _t2min;
    [SerializeField] private float _t2max;
    [SerializeField] private float _t3min;
    [SerializeField] private float _t3max;

    [SerializeField] private float _scaleMin;
    [SerializeField] private float _scaleMax;
    [SerializeField] private float _scaleTime;
    
    [SerializeField] private Material[] _materials;
    private List<LightInfo> _lights = new List<LightInfo>();

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 characterPos = transform.position;
        // The position sent to shaders is moved 19 units along negative z.
        Vector3 shaderCharacterPos = characterPos + Vector3.back * 19;
        
        // Sorting by squared distance gives the same order as true distance without square roots.
        _lights = _lights.OrderBy(l => (l.Trans.position - characterPos).sqrMagnitude).ToList();

        ShaderLightInfo info1 = GetPositionOrDefault(0);
        ShaderLightInfo info2 = GetPositionOrDefault(1);
        ShaderLightInfo info3 = GetPositionOrDefault(2);
        ShaderLightInfo info4 = GetPositionOrDefault(3);
        ShaderLightInfo info5 = GetPositionOrDefault(4);

        foreach (Material mat in _materials)
        {
            mat.SetVector("_playerPosition", shaderCharacterPos);
            
            mat.SetVector("_light_1", info1.Pos);
            mat.SetFloat("_scale_1", info1.Scale);
            
            mat.SetVector("_light_2", info2.Pos);
            mat.SetFloat("_scale_2", info2.Scale);
            
            mat.SetVector("_light_3", info3.Pos);
            mat.SetFloat("_scale_3", info3.Scale);
            
            mat.SetVector("_light_4", info4.Pos);
            mat.SetFloat("_scale_4", info4.Scale);
            
            mat.SetVector("_light_5", info5.Pos);
            mat.SetFloat("_scale_5", info5.Scale);
        }
    }

    private ShaderLightInfo GetPositionOrDefault(int index)
    {
        // Empty slots get a far-off position of 1000 on each axis and a scale of 1000; real lights
        // are shifted 100 units along negative z.
        Vector4 pos = _lights.Count > index ? _lights[index].Trans.position + Vector3.back * 100 : Vector3.one * 1000;
        // The scale comes from U.MapViaLerp, given the light's registration time, that time plus
        // _scaleTime, Time.time, _scaleMax and _scaleMin.
        float scale = _lights.Count > index ? 
            U.MapViaLerp(_lights[index].TimeRegistered, _lights[index].TimeRegistered + _scaleTime, Time.time, _scaleMax, _scaleMin) 
            : 1000;

        return new ShaderLightInfo(pos, scale);
    }

    public void UpdateThresholds(float ratio)
    {
        // Mathf.Lerp clamps ratio to 0..1. For example, ratio 0.5 with _t1min 0 and _t1max 2 gives
        // 1.
        float t1 = Mathf.Lerp(_t1min, _t1max, ratio);
        float t2 = Mathf.Lerp(_t2min, _t2max, ratio);
        float t3 = Mathf.Lerp(_t3min, _t3max, ratio);

        foreach (Material mat in _materials)
        {
            mat.SetFloat("_threshold_1", t1);
            mat.SetFloat("_threshold_2", t2);
            mat.SetFloat("_threshold_3", t3);
        }
    }

    public void RegisterLight(Transform newLight)
    {
        // A Transform already in the list is ignored, so it keeps its original registration time.
        foreach (LightInfo info in _lights)
        {
            if (info.Trans == newLight)
            {
                return;
            }
        }
        
        _lights.Add(new LightInfo(newLight));
    }
    
    public void DeregisterLight(Transform oldLight)
    {
        // The match is by Transform. Because LightInfo is a struct, Contains and Remove then
        // compare the found entry by its field values.
        LightInfo toRemove = new LightInfo(oldLight);
        
        foreach (LightInfo info in _lights)
        {
            if (info.Trans == oldLight)
            {
                toRemove = info;
            }
        }

        if (_lights.Contains(toRemove))
        {
            _lights.Remove(toRemove);
        }
    }

    public void SetPalette(Color color1, Color color2, Color color3, Color color4,
        Color color5, Color color6, Color color7, Color color8)
    {
        foreach (Material mat in _materials)
        {
            mat.SetColor("_color_1", color1);
            mat.SetColor("_color_2", color2);
            mat.SetColor("_color_3", color3);
            mat.SetColor("_color_4", color4);
            mat.SetColor("_color_5", color5);
            mat.SetColor("_color_6", color6);
            mat.SetColor("_color_7", color7);
            mat.SetColor("_color_8", color8);
        }
    }
}

/// <summary>
/// Pairs a light Transform with the value of Time.time when the pair was constructed.
/// </summary>
public struct LightInfo
{
    public Transform Trans;
    public float TimeRegistered;

    public LightInfo(Transform trans)
    {
        Trans = trans;
        TimeRegistered = Time.time;
    }
}

public struct ShaderLightInfo
{
    public Vector3 Pos;
    public float Scale;

    public ShaderLightInfo(Vector3 pos, float scale)
    {
        Pos = pos;
        Scale = scale;
    }
}
