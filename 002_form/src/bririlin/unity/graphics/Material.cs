/*
 * Caches Unity materials for drawing. Material pairs a shader with an optional Image and creates
 * its Unity material lazily. The MaterialManager singleton files Materials first by Image, with
 * null images under a shared empty Image, and then by a string key built from the shader name and
 * the draw state. Every GetMaterial call leaves the returned entry's idle count at zero.
 * RemoveInvalidMaterials, called repeatedly, ages entries and disposes those whose image is
 * disposed or that stayed unused too long.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using bririlin.unity.ui;

using Object = UnityEngine.Object;
using Graphics = bririlin.unity.ui.Graphics;

namespace bririlin.unity.graphics {
  public class Material : IDisposable {
    Shader shader_;
    Image image_;
    UnityEngine.Material material_;
    /// <summary>
    /// Hash of the shader name plus the image text. Equals is reference equality, so two instances
    /// with equal hashes are still unequal.
    /// </summary>
    int hashCode_;

    /// <summary>
    /// Key under which the manager files this instance, overwritten by the manager after
    /// construction.
    /// </summary>
    internal string key_;

    /// <summary>
    /// Number of RemoveInvalidMaterials calls since this instance was last fetched. UntiColor
    /// raises the disposal threshold from over 50 to 500.
    /// </summary>
    internal int NotAccessFrame;
    internal bool UntiColor;
    int renderQueueOffset_;
    int renderQueue_;

    public Material(
      Shader shader, Image image = null) {
      shader_ = shader;
      image_ = image;
      key_ = shader_.name;
      this.RenderQueueOffset = 0;
      string str = key_;
      if (image != null) {
        str += image.ToString();
      }
      hashCode_ = str.GetHashCode();
    }

    public Material(
      UnityEngine.Material material, Image image = null) {
      shader_   = material.shader;
      image_    = image;
      key_      = shader_.name;
      this.RenderQueueOffset = 0;
      // Copies the given Unity material, so later changes to this copy leave the source untouched.
      material_ = new UnityEngine.Material(material);

      if (image_ != null) {
        material_.mainTexture = image_.GetImage();
      }
      string str = key_;
      if (image != null) {
        str += image.ToString();
      }
      hashCode_ = str.GetHashCode();
    }

    internal int RenderQueueOffset {
      get {
        return renderQueueOffset_;
      }
      set {
        renderQueueOffset_ = value;
        // The render queue is always the shader's queue plus the offset, recomputed on each set.
        renderQueue_ = shader_.renderQueue + renderQueueOffset_;
      }
    }

    internal int RenderQueue {
      get { return renderQueue_; }
    }

    public bool IsDisposed {
      get {
        // This is also true for a shader-built instance until GetMaterial first creates its Unity
        // material.
        return (material_ == null);
      }
    }

    public Shader GetShader() {
      return shader_;
    }

    public Image GetImage() {
      return image_;
    }

    public UnityEngine.Material GetMaterial() {
      // Creates the Unity material on first use and reapplies the image's texture on every call.
      if (material_ == null) {
        material_ = new UnityEngine.Material(shader_);
      }
      if (image_ != null) {
        material_.mainTexture = image_.GetImage();
      }
      return material_;
    }

    public bool SetPass(int pass) {
      return GetMaterial().SetPass(pass);
    }

    public override bool Equals(object obj) {
      return object.ReferenceEquals(this, obj);
    }

    public override int GetHashCode() {
      return hashCode_;
    }

    public void Dispose() {
      Object.Destroy(material_);
      // Nulling after Destroy makes IsDisposed true and lets GetMaterial create a new one.
      material_ = null;
    }
  }

  public class MaterialManager {
    static Image empty_ = new Image();

    static MaterialManager instance_;
    static ShaderBuilder GetMaterial_sb = new ShaderBuilder();
    /// <summary>
    /// Maps Image to cache key to Material. Null images are filed under empty_, since a Dictionary
    /// key cannot be null.
    /// </summary>
    Dictionary<Image, Dictionary<string, Material>> materlas_ = new Dictionary<Image, Dictionary<string, Material>>();

    protected MaterialManager() {
    }

    public static MaterialManager GetInstance() {
      if (instance_ == null) {
        instance_ = new MaterialManager();
      }
      return instance_;
    }

    public Material GetMaterial(
      Graphics g, Image image,
      UnityEngine.Color[] colors, bool clipRegion = false) {
      float alpha = 1.0f;
      // The first alpha between 0.01 and 0.99 wins, else the last one below 0.01, else 1. So
      // alphas 1, 0.005, 0.5 give 0.5, and 1, 0.005 give 0.005.
      for (int ii = 0; ii < colors.Length; ++ii) {
        if (colors[ii].a < 0.01f) {
          alpha = colors[ii].a;
        } else if (colors[ii].a < 0.99f) {
          alpha = colors[ii].a;
          break;
        }
      }
      return GetMaterial(g, image, colors, alpha, clipRegion, -1, false, false, false);
    }

    public Material GetMaterial(
      Graphics g,
      bool clearDepth, bool clearColor, bool clearStencil)
    {
      return GetMaterial(g, null, 1.0f,
        false, -1,
        clearDepth, clearColor, clearStencil);
    }

    public Material GetMaterial(
      Graphics g, Image image = null, float alpha = 1, bool clipRegion = false, int opaTransOrder = -1,
      bool clearDepth = false, bool clearColor = false, bool clearStencil = false)
    {
      return GetMaterial(g, image, null, alpha, clipRegion, opaTransOrder,
        clearDepth, clearColor, clearStencil);
    }

    public Material GetMaterial(
      Graphics g, Image image,
      UnityEngine.Color[] colors, float alpha,
      bool clipRegion, int opaTransOrder,
      bool clearDepth, bool clearColor, bool clearStencil)
    {
      Image a = image != null ? image : empty_;

      // 図形クリップが設定されていればクリップ領域を使う
      if (g.setFigureClip_) {
        clipRegion = true;
      }

      // One static builder is reused by every call, so its state holds only until the next Init.
      ShaderBuilder sBuilder = GetMaterial_sb;
      sBuilder.Init(g, image, colors, alpha, clipRegion, opaTransOrder,
        clearDepth, clearColor, clearStencil);
      string key = sBuilder.GetName();

      Dictionary<string, Material> mats;
      if (!materlas_.TryGetValue(a, out mats)) {
        materlas_[a] = mats = new Dictionary<string, Material>();
      }

      // BlendColorのためkey作り直し
      string s = key;
      // The shader key is extended with the blend color under Keep blending and with a nonzero
      // render queue offset. An offset of 3 appends ",q+3" and -2 appends ",q-2", so these states
      // get separate materials sharing one shader.
      if (!clipRegion && g.blendMode_ == ColorBlendMode.Keep) {
        UnityEngine.Color color = g.blendColor_;
        s += ":" + color.ToString();
      }
      int renderQueueOffset = g.GetRenderQueue();
      if (renderQueueOffset != 0) {
        s += ",q" + (renderQueueOffset > 0 ? "+" : string.Empty) + renderQueueOffset;
      }

      Material mat = null;
      if (!mats.TryGetValue(s, out mat)) {
        // shader を作る
        ShaderManager sm = ShaderManager.GetInstance();
        Shader shader = sm.Find(key);
        if (shader == null) {
          shader = sBuilder.ToShader();
          sm.Regist(shader);
        }

        // Blend color and alpha are written only when the material is created; the key already
        // separates each color.
        mats[s] = mat = new Material(shader, image);
        mat.key_ = s;
        mat.UntiColor = sBuilder.untiColor;
        mat.RenderQueueOffset = renderQueueOffset;

        if (!clipRegion && g.blendMode_ == ColorBlendMode.Keep) {
          UnityEngine.Material m = mat.GetMaterial();
          UnityEngine.Color color = g.blendColor_;
          m.SetFloat("_BlendAlpha", color.a);
          m.SetColor("_BlendColor", new UnityEngine.Color(color.r, color.g, color.b, 1));
        }
      }

      mat.NotAccessFrame = 0;
      return mat;
    }

    public Material GetMaterial(Shader shader, Image image, params object[] args) {
      Image a = image != null ? image : empty_;

      string shaderName = shader.name;

      Dictionary<string, Material> mats;
      if (!materlas_.TryGetValue(a, out mats)) {
        materlas_[a] = mats = new Dictionary<string, Material>();
      }

      // 引数からkeyを作る
      string s = shaderName;
      // Every argument, names and values alike, is appended to the key, so ("_Power", 2f) adds
      // ":_Power:2" to the shader name.
      for (int ii = 0; ii < args.Length; ++ii) {
        s += ":" + args[ii];
      }

      Material mat = null;
      // On a hit the properties are not applied again; they are set only at creation.
      if (mats.TryGetValue(s, out mat)) {
        mat.NotAccessFrame = 0;
        return mat;
      }

      ShaderManager sm = ShaderManager.GetInstance();
      // Find's result is tested as a Unity object, which converts to false when absent.
      if (!sm.Find(shader.name)) {
        sm.Regist(shader);
      }

      mats[s] = mat = new Material(shader, image);
      mat.key_ = s;
      UnityEngine.Material m = mat.GetMaterial();

      // args alternate property name and value. A value of a type not listed here is skipped.
      for (int ii = 0; ii < args.Length; ii += 2) {
        string key = (string)args[ii];
        object val = args[ii + 1];
        if (val is int) {
          m.SetInt(key, (int)val);
        } else if (val is float) {
          m.SetFloat(key, (float)val);
        } else if (val is UnityEngine.Color) {
          m.SetColor(key, (UnityEngine.Color)val);
        } else if (val is Vector4) {
          m.SetVector(key, (Vector4)val);
        } else if (val is Matrix4x4) {
          m.SetMatrix(key, (Matrix4x4)val);
        } else if (val is Texture) {
          m.SetTexture(key, (Texture)val);
        } else if (val is Image) {
          m.SetTexture(key, ((Image)val).GetImage());
        } else if (val is ComputeBuffer) {
          m.SetBuffer(key, (ComputeBuffer)val);
        }
      }
      return mat;
    }

    public Material GetMaterial(Material material, Image image) {
      Image a = image != null ? image : empty_;
      Dictionary<string, Material> mats;
      if (!materlas_.TryGetValue(a, out mats)) {
        materlas_[a] = mats = new Dictionary<string, Material>();
      }

      // On a key hit the cached entry is returned.
      Material cached;
      if (mats.TryGetValue(material.key_, out cached)) {
        cached.NotAccessFrame = 0;
        return cached;
      }

      // On a miss, the source's Unity material is copied with this image's texture, and its render
      // queue offset is carried over.
      Material mat = new Material(material.GetMaterial(), image);
      mats[material.key_] = mat;
      mat.RenderQueueOffset = material.RenderQueueOffset;

      return mat;
    }

    public void RemoveInvalidMaterials()
    {
      int frame = IApplication.GetCurrentApp().GetTotalFrames();

      List<Image> removes = null;

      // All materials of a disposed image are disposed and the image collected. The keys are
      // removed after the loop, because a Dictionary cannot be changed while it is enumerated.
      foreach (Image image in materlas_.Keys) {
        if (image != null && image != empty_ && image.IsDisposed) {
          // 無効なマテリアル
          Dictionary<string, Material> mats = materlas_[image];
          foreach (var kv in mats) {
            kv.Value.Dispose();
          }
          if (removes == null) {
            removes = new List<Image>();
          }
          removes.Add(image);
        } else {
          Dictionary<string, Material> mats = materlas_[image];
          string matKey = null;
          // 長くアクセスされていない Material を解放
          foreach (KeyValuePair<string, Material> mat in mats) {
            ++mat.Value.NotAccessFrame;
            if (mat.Value.NotAccessFrame > 50) {
              bool execDelete = true;
              if (mat.Value.UntiColor && mat.Value.NotAccessFrame < 500) {
                execDelete = false;
              }
              if (execDelete) {
                mat.Value.Dispose();
                matKey = mat.Key;
                break;
              }
            }
          }
          if (matKey != null) {
            mats.Remove(matKey);
          }
        }
      }

      if (removes != null) {
        foreach (Image image in removes) {
          materlas_.Remove(image);
        }
      }
    }

    public void Clear() {
      // Disposes every cached Unity material before dropping all entries.
      foreach (Image key in materlas_.Keys) {
        Dictionary<string, Material> mats = materlas_[key];

        foreach (KeyValuePair<string, Material> kv in mats) {
          kv.Value.Dispose();
        }
      }
      materlas_.Clear();
    }
  }
}
