/*
 * Declares a component whose Start and Update have empty bodies, so attaching it adds no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditAlbumManager : MonoBehaviour 
{
    public EditAlbumManager()
    { }

    void Start () 
    {
    
    }
    
    void Update () 
    {
    
    }
}
