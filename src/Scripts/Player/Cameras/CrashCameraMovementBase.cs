/*
 * Base for crash camera movements. It holds the CrashFollowCamera they drive, records ragdoll
 * ejection for subclasses that call the base, and offers a per-frame Step.
 */
namespace Cameras
{
    public abstract class CrashCameraMovementBase
    {
        protected CrashFollowCamera crashFollow;
        protected bool isRagdollEjected;

        protected CrashCameraMovementBase(CrashFollowCamera crashFollowCam)
        {
            this.crashFollow = crashFollowCam;
        }

        public virtual void OnRagdollEjected()
        {
            isRagdollEjected = true;
        }

        public virtual void Step()
        {
    
        }
    }
}
