/*
 * Renders a world-specific model into a pooled render texture and hands that texture to a
 * callback. TakePhotoForWorld starts a coroutine; TakeShot waits, picks the next texture and model
 * by modulo, renders once with the camera briefly enabled, then destroys the model.
 */
using System.Collections;
using System;
using UnityEngine;

public class PhotoBooth : MonoBehaviour
{
    public static PhotoBooth Instance;

    [SerializeField]
    PhotoModel[] m_model;

    [SerializeField]
    Transform m_modelContainer;

    [SerializeField]
    RenderTexture[] m_textures;

    [SerializeField]
    Camera m_camera;

    int m_texturePool;

    int m_activePhotos;

    private void Awake()
    {
        Instance = this;
    }

    public void TakePhotoForWorld(int world, Action<RenderTexture> callback)
    {
        // Concurrent requests each wait one more frame than the last: two calls in one frame wait
        // 1 and 2 frames, so their shots render in separate frames.
        m_activePhotos += 1;
        StartCoroutine(TakeShot(m_activePhotos, world, callback));
    }

    IEnumerator TakeShot(int waitFrames, int world, Action<RenderTexture> callback)
    {
        while (waitFrames > 0)
        {
            yield return null;
            waitFrames -= 1;
        }

        RenderTexture picture = m_textures[m_texturePool % m_textures.Length];
        m_texturePool += 1;

        m_camera.targetTexture = picture;
        PhotoModel prefab = m_model[world % m_model.Length];
        PhotoModel model = Instantiate(prefab, m_modelContainer);
        model.SetHat(world);

        m_camera.gameObject.SetActive(true);
        m_camera.Render();
        m_camera.gameObject.SetActive(false);

        Destroy(model.gameObject);
        m_activePhotos -= 1;
        callback(picture);
    }
}
