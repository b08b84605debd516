/*
 * StartScanner adds an EasyAR BarCodeScannerBehaviour to this GameObject, enabled on start, and
 * subscribes to it. Each barcode it reports is sent as BarCodeSuccess to components on the same
 * GameObject.
 */
using UnityEngine;
using EasyAR;

public class CodeScanner : MonoBehaviour {

    private BarCodeScannerBaseBehaviour behaviour;

    void Start()
    {
    }

    public void StartScanner()
    {
        behaviour = gameObject.AddComponent<BarCodeScannerBehaviour>();
        behaviour.EnableOnStart = true;
        behaviour.BarCodeUpdate += OnBarCodeUpdate;
    }

    void OnBarCodeUpdate(BarCodeScannerBaseBehaviour scanner, string barcode)
    {
        Debug.Log("barcode: " + barcode);
        SendMessage("BarCodeSuccess",barcode,SendMessageOptions.RequireReceiver);
    }
}
