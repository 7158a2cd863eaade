/*
 * Wraps a native web view plugin for Unity. Most calls forward to static WebBoxPlugin methods, and
 * a GameObject holding the nested behaviour receives the plugin's close message. When that message
 * arrives, the behaviour runs the optional callback, destroys its GameObject and disposes the
 * WebBox. SetViewRect maps surface coordinates to screen pixels before passing them on.
 */
using UnityEngine;
using bririlin.unity.surface;

namespace bririlin
{
namespace unity
{
namespace ui
{
using global::native;

public class WebBox : System.IDisposable
{
    private WebBoxBehaviour behaviour_;

    /// <summary>
    /// Creates the plugin without checking the result, while Create returns null when the plugin
    /// cannot be created.
    /// </summary>
    public WebBox(OnWebViewClosed callback = null) : this(callback, true)
    {
    }

    private WebBox(OnWebViewClosed callback, bool createPlugin)
    {
        GameObject obj = new GameObject("WebBox");
        behaviour_ = obj.AddComponent<WebBoxBehaviour>();
        behaviour_.Callback = callback;
        behaviour_.WebBox = this;
        if(createPlugin)
        {
            WebBoxPlugin.Create();
        }
    }

    public static WebBox Create(OnWebViewClosed callback = null)
    {
        bool result = WebBoxPlugin.Create();
        if(result == false)
        {
            return null;
        }
        // Passes false because the plugin was already created just above.
        return new WebBox(callback, false);
    }

    public void SetViewRect(SurfaceBase surface,int x,int y,int	width,int height)
    {
        SetViewRect(null,surface,x,y,width,height);
    }
    public void SetViewRect(Graphics g,SurfaceBase surface,int x,int y,int	width,int height)
    {
        // Adds the graphics origin first, so the translated coordinates are scaled as a whole.
        if(g != null){
            x += g.GetOriginX();
            y += g.GetOriginY();
        }

        // The scale ratio is a percentage: with ratio 150 and x 10 this gives 15 plus the
        // surface's X. The 0.01 added before truncation keeps a result such as 14.999 from
        // dropping to 14.
        x = surface.GetX() + (int)(x * surface.GetScaleRatio() / 100.0f + 0.01f);
        y = surface.GetY() + (int)(y * surface.GetScaleRatio() / 100.0f + 0.01f);
        width = (int)(width * surface.GetScaleRatio() / 100.0f + 0.01f);
        height = (int)(height * surface.GetScaleRatio() / 100.0f + 0.01f);

        WebBoxPlugin.SetViewRect(x,y,width,height);
    }

    public  void LoadUrl(string url)
    {
        WebBoxPlugin.LoadUrl(url);
    }

    /// <summary>
    /// Clears behaviour_ so that a second call skips the GameObject destruction; the plugin's
    /// Dispose still runs on each call.
    /// </summary>
    public void Dispose()
    {
        WebBoxPlugin.Dispose();
        if(behaviour_ != null)
        {
            GameObject.Destroy(behaviour_.gameObject);
            behaviour_ = null;
        }
    }

    public bool Visible()
    {
        return WebBoxPlugin.Visible();
    }

    public void SetVisible(bool visible)
    {
        WebBoxPlugin.SetVisible(visible);
    }

    public void SetJavaScriptEnabled(bool enabled)
    {
        WebBoxPlugin.SetJavaScriptEnabled(enabled);
    }

    public static void OpenAuthWebView(string url)
    {
        WebBoxPlugin.OpenAuthWebView(url);
    }

	public delegate void OnWebViewClosed();

    private class WebBoxBehaviour : MonoBehaviour
    {
        public OnWebViewClosed Callback;
        public WebBox WebBox;
		/// <summary>
		/// Runs the callback before teardown, so the callback sees the WebBox before it is
		/// disposed.
		/// </summary>
		private void OnWebViewClose(string message)
		{
            if(Callback != null)
            {
                Callback();
            }
            GameObject.Destroy(gameObject);
            WebBox.Dispose();
		}
    }
}
}
}
}
