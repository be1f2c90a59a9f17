/*
 * Trails the crash camera behind its look target at the offset the main camera had at
 * construction, easing position and aim toward it. The field of view widens while the vehicle is
 * followed and narrows once the rider is ejected.
 */
using UnityEngine;

namespace Cameras
{
    public class FollowBackCrashCamera : CrashCameraMovementBase
    {
        private Vector3 offset;
        private readonly float targetFovRagdoll = 25f;
        private readonly float targetFovVehicleFar = 120f;
        private readonly float targetFovVehicleNear = 70f;
        private float cameraMoveSpeed = 1f;

        public FollowBackCrashCamera(CrashFollowCamera crashFollowCam) : base(crashFollowCam)
        {
            Camera mainCam = CameraSetup.MainCamera;
            this.offset = mainCam.transform.position - crashFollowCam.LookTarget.position;
            this.crashFollow.transform.rotation = mainCam.transform.rotation;
            // Movement starts frozen, so the camera first holds where the main camera was, then
            // ramps up in Step.
            cameraMoveSpeed = 0f;
        }

        public override void OnRagdollEjected()
        {
            base.OnRagdollEjected();
            cameraMoveSpeed = 1f;
        }

        public override void Step()
        {
            base.Step();
            Transform lookTarget = crashFollow.LookTarget;
            Vector3 targetPosition = lookTarget.position + offset;
            // The target is kept within 0 to TrackLimit on x and z, and at least 6 units high.
            targetPosition.x = Mathf.Clamp(targetPosition.x, 0f, SprintGameplayManager.Instance.CrashCamMan.TrackLimit.x);
            targetPosition.y = Mathf.Max(targetPosition.y, 6f);
            targetPosition.z = Mathf.Clamp(targetPosition.z, 0f, SprintGameplayManager.Instance.CrashCamMan.TrackLimit.z);
            crashFollow.transform.position = Vector3.Lerp(crashFollow.transform.position, targetPosition, Time.deltaTime * 5 * cameraMoveSpeed);
            Quaternion targetRotation = Quaternion.LookRotation(lookTarget.position - crashFollow.transform.position);
            crashFollow.transform.rotation = Quaternion.Lerp(crashFollow.transform.rotation, targetRotation, Time.deltaTime * 7f);
            // Speed ramps at 0.5 per second, so it goes from 0 to 1 in 2 seconds unless
            // OnRagdollEjected sets it to 1 first.
            cameraMoveSpeed = Mathf.MoveTowards(cameraMoveSpeed, 1f, Time.deltaTime * .5f);
            if (isRagdollEjected)
            {
                CameraSetup.MainCamera.fieldOfView = Mathf.MoveTowards(CameraSetup.MainCamera.fieldOfView, targetFovRagdoll, Time.unscaledDeltaTime * 25);
            }
            else
            {
                // Before ejection, the target FOV falls from 120 at speed 0 to 70 at speed 1, for
                // example 95 at speed 0.5. Unscaled time keeps the 25-degrees-per-second change
                // independent of time scale.
                CameraSetup.MainCamera.fieldOfView = Mathf.MoveTowards(CameraSetup.MainCamera.fieldOfView, Mathf.Lerp(targetFovVehicleFar, targetFovVehicleNear, cameraMoveSpeed), Time.unscaledDeltaTime * 25);
            }
        }
    }
}
