/*
 * Moves a helmet object for each idle earner along its road chain to show earning progress, and
 * can show, hide or destroy all of them. Every method walks the earner lists of the
 * IdleEarnManager passed to the constructor. MoveAllHelmets reads each earner's countdown and
 * interval, so the helmet's place on the route is worked out again on each call rather than
 * stored.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class HelmetManager : MonoBehaviour
{
    private IdleEarnManager _idleEarnManager;

    public HelmetManager(IdleEarnManager idleEarnManager)
    {
        _idleEarnManager = idleEarnManager;
    }

    public void HideHelmets()
    {
        // Earners without a helmet are skipped; HideHelmets and ShowHelmets differ only in the
        // active state they set.
        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            if (_idleEarnManager.allIdleEarners[i].associatedHelmetPrefab != null)
                _idleEarnManager.allIdleEarners[i].associatedHelmetPrefab.SetActive(false);
        }
    }
    
    public void ShowHelmets()
    {
        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            if (_idleEarnManager.allIdleEarners[i].associatedHelmetPrefab != null)
                _idleEarnManager.allIdleEarners[i].associatedHelmetPrefab.SetActive(true);
        }
    }

    public void MoveAllHelmets()
    {
        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            var thisEarner = _idleEarnManager.allIdleEarners[i];
            var helmetGO = thisEarner.associatedHelmetPrefab;
            if (thisEarner.isEarning)
            {
                if (helmetGO != null)
                {
                    if (!helmetGO.activeInHierarchy)
                        helmetGO.SetActive(true);
                }

                // calculate helmet positions and how to rotated
                var ccProgress = thisEarner.earningCountdown_Seconds / thisEarner.earningTime_PerEarn * 5f;
                ccProgress -= (int)ccProgress;

                var tilesInChain = thisEarner.connectionRef.connectedChain.Count;
                // A lap has chain×2 + 2 stops: own base at 0, tiles 1..chain, connected base at
                // chain+1, then the tiles in reverse, with maxPositions meaning back at own base.
                // Example: 3 tiles give 8 stops.
                var maxPositions = tilesInChain * 2 + 2;

                // Example: a 40 s interval gives 8 s laps, so with 8 stops each segment lasts 1 s.
                // At 13.5 s, ccProgress is 0.6875, so startPos = 5, timeInSegment = 13.5 % 8 =
                // 5.5, offset = 0.5 and t = 0.5, halfway from stop 5 to stop 6.
                var earningTimeSegment = (thisEarner.earningTime_PerEarn / 5f) / maxPositions;
                var startPos = (int)(maxPositions * ccProgress);
                var endPos = startPos + 1;

                var timeInSegment = thisEarner.earningCountdown_Seconds % (thisEarner.earningTime_PerEarn / 5f);
                var offset = timeInSegment - earningTimeSegment * startPos;
                var t = offset / earningTimeSegment;

                Vector3 start, end;

                var thisBase = thisEarner.thisBase;
                var connection = thisEarner.connectionRef;
                var chain = connection.connectedChain;
                if (startPos == 0)
                { 
                    start = thisBase.transform.position;
                }
                else if (startPos == (chain.Count + 1))
                {
                    start = connection.connectedBase.transform.position;
                }
                else if (startPos < chain.Count + 1)
                {
                    start = chain[startPos - 1].thisTile.transform.position;
                }
                else
                {
                    // Return-leg stops map back down the chain: with 3 tiles, stop 5 gives diff 1
                    // and index 2, stop 6 gives index 1, and stop 7 gives index 0.
                    var diff = ((startPos - chain.Count + 1) - 2);
                    var index = chain.Count - diff;                    
                    start = chain[index].thisTile.transform.position;
                }

                if (endPos == maxPositions)
                {
                    end = thisBase.transform.position;
                }
                else if (endPos == (chain.Count + 1))
                {
                    end = connection.connectedBase.transform.position;
                }
                else if (endPos < chain.Count + 1)
                {
                    end = chain[endPos - 1].thisTile.transform.position;
                }
                else
                {
                    var diff = ((endPos - chain.Count + 1) - 2);
                    var index = chain.Count - diff;
                    end = chain[index].thisTile.transform.position;
                }

                if (helmetGO != null)
                {
                    // Both points take the helmet's current height so it travels flat.
                    start.y = helmetGO.transform.position.y;
                    end.y = helmetGO.transform.position.y;
                    // end is reused as the interpolated position, so the facing below follows the
                    // current segment's direction.
                    end = Vector3.Lerp(start, end, t);

                    var toRot = Quaternion.LookRotation(end - start);

                    // Turns at 180° per second, or 360° when more than 45° off the target, so
                    // sharp corners catch up faster.
                    var maxAngle = 180f;
                    if (Quaternion.Angle(helmetGO.transform.rotation, toRot) > 45f)
                        maxAngle = 360f;

                    helmetGO.transform.rotation = Quaternion.RotateTowards(helmetGO.transform.rotation, toRot, maxAngle * Time.deltaTime);
                    helmetGO.transform.position = end;   
                }
            }
            else
            {
                // A helmet whose earner has stopped, for example because its base is full, is
                // hidden.
                if (helmetGO != null)
                {
                    if (helmetGO.activeInHierarchy)
                        helmetGO.SetActive(false);
                }
            }
        }
    }

    public void DestroyAllHelmets()
    {
        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            // Helmets of both the active and the possible earners are destroyed.
            Destroy(_idleEarnManager.allIdleEarners[i].associatedHelmetPrefab);
        }

        for (int i = 0; i < _idleEarnManager.allPossibleEarners.Count; i++)
        {
            Destroy(_idleEarnManager.allPossibleEarners[i].associatedHelmetPrefab);
        }
    }
}
