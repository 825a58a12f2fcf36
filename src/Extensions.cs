using System;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Abs as an extension method
    /// </summary>
    public static float Abs(this float value)
    {
        return Mathf.Abs(value);
    }

    /// <summary>
    /// Sign as an extension method
    /// </summary>
    /// <param name="value">Value</param>
    /// <param name="deadZone">Dead Zone to 0</param>
    public static float Sign(this float value, float deadZone = 0.0f)
    {
        // Inside the dead zone 0 is returned, so 0.05 with a zone of 0.1 gives 0.
        return Mathf.Abs(value) > deadZone ? Mathf.Sign(value) : 0;
    }

    /// <summary>
    /// Safetly provide sign this bounds 0.2f (controller dead zone) or defaults the specified amount
    /// </summary>
    /// <param name="value">Value to obtain the sign of</param>
    /// <param name="defaultValue">Return value if at 0 (defaults 0)</param>
    /// <returns></returns>
    public static float SignWithDefault(this float value, float defaultValue = 0)
    {
        // Within ±0.2 the default is returned, e.g. 0.15 gives defaultValue and -0.3 gives -1.
        return Mathf.Abs(value) > 0.2f ? Mathf.Sign(value) : defaultValue;
    }

    public static void Play(this ParticleSystem[] particleSystems)
    {
        foreach (var system in particleSystems)
        {
            system.Play();
        }
    }

    public static void Stop(this ParticleSystem[] particleSystems)
    {
        foreach (var system in particleSystems)
        {
            system.Stop();
        }
    }

    public static void MoveUpParentHierarchy(this ParticleSystem[] particleSystems)
    {
        foreach (var system in particleSystems)
        {
            var transform = system.transform;
            // Needs a grandparent; it re-parents each system one level up and resets local scale
            // to 1.
            transform.parent = transform.parent.parent;
            transform.localScale = new Vector3(1,1,1);
        }
    }
    
    public static void SetActive(this GameObject[] objects, bool active)
    {
        foreach (var o in objects)
        {
            o.SetActive(active);
        }
    }

    public static void LockAll(this LockedDoor[] lockedDoors)
    {
        foreach (var door in lockedDoors)
        {
            door.BeginDoorLock();
        }
    }
    
    public static void UnlockAll(this LockedDoor[] lockedDoors)
    {
        foreach (var door in lockedDoors)
        {
        
            door.BeginDoorUnlock(false);
        }
    }

    public static int AddLooped(this int value, int add, int loopBound)
    {
        //Dumb fucking C# and its 'Remainder' for Modulo operator
        return (value + add + loopBound) % loopBound; 
    }

    public static void Randomise<T>(this List<T> list)
    {
        for (var i = 0; i < list.Count; i++){
            var temp = list[i];
            // The range includes i and excludes Count, giving an unbiased Fisher–Yates shuffle.
            var randomIndex = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    public static T GetRandom<T>(this List<T> list){
        // An empty list has no valid index and throws.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    //ONLY USE THIS IN THE EDITOR
    public static void DestroyAllImmediateAndClear(this List<GameObject> list){
        foreach(var item in list){
            UnityEngine.Object.DestroyImmediate(item);
        }
        list.Clear();
    }

    /// <summary>
    /// Search a transform for the requested item recursively
    /// </summary>
    /// <remarks>This will not scale well at all! Performance will decrease exponentially. Only really for data processing.</remarks>
    public static Transform FindRecursive(this Transform transform, string name)
    {
        // A leaf returns null. Direct children are checked before descending, so a shallow match
        // wins over a deeper one.
        if (transform.childCount == 0)
        {
            return null;
        }

        var result = transform.Find(name);
        if (result)
        {
            return result;
        }

        foreach (Transform child in transform)
        {
            var childResult = child.FindRecursive(name);
            if (childResult)
            {
                return childResult;
            }
        }

        return null;
    }

    /// <summary>
    /// Extension method to replace the AABB class.  As the Vector3's subtraction operator is expensive and the AABB class was unnecissary.
    /// </summary>
    /// <param name="pos">The position to check</param>
    /// <param name="box">The BoxCollider2D to check it with</param>
    public static bool IsInAABB(this Vector3 pos, BoxCollider2D box){
        var scale = box.transform.lossyScale;
        var origin = box.transform.position + new Vector3(box.offset.x * scale.x, box.offset.y * scale.y);
        var size = new Vector2(box.size.x * Mathf.Abs(scale.x), box.size.y * Mathf.Abs(scale.y));
        // Uses the collider's offset and size under the transform's scale, ignoring rotation.
        // Points on the edge count as outside.
        return pos.x > origin.x - size.x / 2f && pos.x < origin.x + size.x / 2
            && pos.y > origin.y - size.y / 2f && pos.y < origin.y + size.y / 2;
    }

    public static string ToZeroFilledString(this int input, int count)
    {
        var asString = input.ToString();
        while (asString.Length < count)
        {
            // A negative number gets its zeros after the minus sign, e.g. -5 with count 3 gives
            // "-05".
            asString = input < 0 ? "-0" + asString.Substring(1) : "0" + asString;
        }

        return asString;
    }

    public static int Int32SafeValue(this long input){
        // Values outside the Int32 range are clamped to its bounds.
        if(input > Int32.MaxValue){
            return Int32.MaxValue;
        }
        if(input < Int32.MinValue){
            return Int32.MinValue;
        }
        return (int) input;
    }

    public static void SetActive(this MenuItem[] list, bool active)
    {
        foreach (var item in list)
        {
            item.gameObject.SetActive(active);
        }
    }

    public static void SetVolume(this AudioSource[] audioSources, float volume){
        foreach(var source in audioSources){
            source.volume = volume;
        }
    }

    public static void Reset(this MenuItem[] items)
    {
        foreach (var item in items)
        {
            item.Deactivate();
        }
    }
}
