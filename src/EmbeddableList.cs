/*
 * Serializable wrapper holding a list of Transforms as one embeddable field.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct EmbeddableList {
    public List<Transform> Values;
}
