using UnityEngine;

namespace GarteNo.Sprint.Rewards
{
    /// <summary>
    /// The celebration of a finished race: fireworks when the player won, and more when a personal best was broken.
    /// </summary>
    public class VictoryCelebration : MonoBehaviour
    {
        [System.NonSerialized]
        public bool pbBroken;

        public ParticleSystem victoryFireworksPFX;
        public ParticleSystem personalBestFireworksPFX;

        private void OnEnable()
        {
            RaceStateManager.raceLoading += ResetCelebration;
        }

        private void OnDisable()
        {
            RaceStateManager.raceLoading -= ResetCelebration;
        }

        void ResetCelebration()
        {
            pbBroken = false;
            victoryFireworksPFX.Stop();
            personalBestFireworksPFX.Stop();
        }

        /// <summary>The results are in: fireworks for a win, and for a broken personal best.</summary>
        public void Celebrate(bool didWin)
        {
            if (didWin)
            {
                victoryFireworksPFX.Play();
                SoundManager.Instance.PlaySFX(SoundFX.FireWorks, 1f);
            }
            if (pbBroken)
                personalBestFireworksPFX.Play();
        }
    }
}
