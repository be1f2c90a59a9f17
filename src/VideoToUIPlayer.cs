/*
 * Plays a video clip into a RawImage and replays it from the start each time it ends, for as long
 * as this object is enabled. PrepareVideoForPlayback must run first: it reuses or adds a
 * VideoPlayer on the game camera, sets API-only output so frames are read from its texture, and
 * waits until preparation finishes. OnEnable starts the replay loop only once that player exists,
 * and OnDisable stops it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoToUIPlayer : MonoBehaviour
{
    public RawImage videoImage;
    public VideoClip thisClip;
    private VideoPlayer _videoPlayer;

    private bool _isRunningInitialPrepare;
    private Coroutine _playRoutine;

    public IEnumerator PrepareVideoForPlayback ()
    {
        _isRunningInitialPrepare = true;

        if (SprintGameplayManager.Instance.GameCamera.gameObject.GetComponent<VideoPlayer>() == null)
        {
            _videoPlayer = SprintGameplayManager.Instance.GameCamera.gameObject.AddComponent<VideoPlayer>();	
        }
        else
        {
            _videoPlayer = SprintGameplayManager.Instance.GameCamera.gameObject.GetComponent<VideoPlayer>();
        }
        
        _videoPlayer.clip = thisClip;
        
        _videoPlayer.playOnAwake = false;
        _videoPlayer.renderMode = VideoRenderMode.APIOnly;
        _videoPlayer.targetCameraAlpha = 1.0f;
        
        _videoPlayer.isLooping = false;

        yield return prepareAndWait();
        
        _isRunningInitialPrepare = false;
    }

    /// <summary>
    /// The image stays black while the clip prepares and turns white once frames are ready.
    /// </summary>
    private IEnumerator prepareAndWait()
    {
        //Wait until video is prepared
        videoImage.color = Color.black;
        
        _videoPlayer.Prepare();
        
        while (!_videoPlayer.isPrepared)
        {
            yield return null;
        }

        videoImage.color = Color.white;
    }

    public void OnEnable()
    {
        if (_videoPlayer != null)
            _playRoutine = StartCoroutine(playVideoRepeatedly());
        
    }

    private void OnDisable()
    {
        if (_playRoutine != null)
        {
            StopCoroutine(_playRoutine);
            _playRoutine = null;
        }
    }

    /// <summary>
    /// isLooping is off, so this loop does the repeating: prepare if needed, play, hand the
    /// player's texture to the image, wait a frame for playback to begin, poll until it stops, then
    /// rewind to zero.
    /// </summary>
    private IEnumerator playVideoRepeatedly()
    {
        if (_isRunningInitialPrepare)
        {
            StopCoroutine(PrepareVideoForPlayback());
        }
        while (true)
        {
            if (!_videoPlayer.isPrepared) // We do have this condition; just to ensure we dont already have more preparations running in background
            {
                yield return prepareAndWait();
            }

            videoImage.color = Color.white;

            //Play the video
            _videoPlayer.Play();

            //Assign the Texture from Video to Image
            videoImage.texture = _videoPlayer.texture;

            yield return null;
            
            while (_videoPlayer.isPlaying)
            {
                yield return null;
            }
            _videoPlayer.time = 0;
        }
    }
}
