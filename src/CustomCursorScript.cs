/*
 * Persists across scene loads and each frame shows the alternate cursor texture while the left
 * mouse button is held, otherwise the normal one.
 */
using UnityEngine;

public class CustomCursorScript : MonoBehaviour
{
    public Texture2D cursorTexture;

    public Texture2D cursorTextureAlt;

    void Start()
    {
        DontDestroyOnLoad(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Cursor.SetCursor(cursorTextureAlt, new Vector2(0.0f, 0.0f), CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(cursorTexture, new Vector2(0.0f, 0.0f), CursorMode.Auto);
        }
    }
}
