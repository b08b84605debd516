/*
 * Declares concrete, empty subclasses of the EasyAR base behaviours inside the EasyAR namespace so
 * that each can be attached as a component; all behaviour comes from the base classes.
 */
using EasyAR;
using UnityEngine.UI;
using UnityEngine;
namespace EasyAR
{
    public class AugmenterBehaviour : AugmenterBaseBehaviour
    {
    }
    public class BarCodeScannerBehaviour : BarCodeScannerBaseBehaviour
    {
    }

    public class CameraDeviceBehaviour : CameraDeviceBaseBehaviour
    {
    }

    public class ImageTargetBehaviour : ImageTargetBaseBehaviour
    {
    }

    public class RealityPlaneBehaviour : RealityPlaneBaseBehaviour
    {
    }

    public class RenderCameraBehaviour : RenderCameraBaseBehaviour
    {
    }

    public class TrackerBehaviour : TrackerBaseBehaviour
    {
    }

    public class VideoPlayerBehaviour : VideoPlayerBaseBehaviour
    {
    }
}
