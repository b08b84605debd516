/*
 * Contract for objects that react to a double click under a given parent and to screen orientation
 * changes.
 */
using UnityEngine;

public interface IPlayable
{
    void DoubleClick(Transform parent);

    void OnScreenOrientationChange();
}
