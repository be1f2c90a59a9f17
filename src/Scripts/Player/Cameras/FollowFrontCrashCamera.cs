/*
 * Places the crash camera 8 units ahead of its look target along the target's horizontal travel
 * direction and keeps it there, looking back at the target. It raises the camera when something
 * blocks the view.
 */
using UnityEngine;

namespace Cameras
{
    internal class FollowFrontCrashCamera : CrashCameraMovementBase
    {
        private Vector3 positionShift;

        public FollowFrontCrashCamera(CrashFollowCamera crashFollowCam) : base(crashFollowCam)
        {
            Rigidbody lookTargetRb = crashFollowCam.LookTarget.GetComponent<Rigidbody>();
            Vector3 velocity;
            // Without a Rigidbody, the target's forward axis gives the direction. The vertical
            // part is dropped before normalizing, so the shift stays level.
            if (lookTargetRb) velocity = lookTargetRb.velocity;
            else velocity = crashFollowCam.LookTarget.forward;
            velocity.y = 0;
            velocity.Normalize();
            positionShift = velocity * 8;
            Vector3 position = crashFollowCam.LookTarget.position + positionShift;
            this.crashFollow.transform.position = position;
            this.crashFollow.transform.LookAt(crashFollowCam.LookTarget);
        }

        public override void Step()
        {
            base.Step();

            Transform targetTransform = crashFollow.LookTarget;
            Vector3 targetPosition = targetTransform.position + positionShift;
            targetPosition.y = Mathf.Max(targetPosition.y, 3);
            targetPosition.x = Mathf.Clamp(targetPosition.x, 0, crashFollow.CrashCamManager.TrackLimit.x);
            targetPosition.z = Mathf.Clamp(targetPosition.z, 0, crashFollow.CrashCamManager.TrackLimit.z);

            if (targetPosition.y < crashFollow.CrashCamManager.maxCameraHeight)
            {
                Vector3 directionVector = targetTransform.position - targetPosition;
                float magnitude = directionVector.magnitude;
                RaycastHit hit;
                // A 0.5-radius sphere cast from the camera toward the target, over 80% of the
                // distance, looks for obstacles between them. Each hit raises the shift by 10
                // units per unscaled second, so the camera climbs over the blocker in later
                // frames.
                if (Physics.SphereCast(crashFollow.transform.position, 0.5f, directionVector, out hit, magnitude * 0.8f, crashFollow.CrashCamManager.CameraRaycastMask))
                {
                    positionShift.y += 10 * Time.unscaledDeltaTime;
                }
            }

            // This cap is applied last, so it wins over the 3-unit floor if maxCameraHeight is
            // lower.
            targetPosition.y = Mathf.Min(targetPosition.y, crashFollow.CrashCamManager.maxCameraHeight);
            crashFollow.transform.position = targetPosition;
            crashFollow.transform.LookAt(targetTransform, Vector3.up);
        }
    }
}
