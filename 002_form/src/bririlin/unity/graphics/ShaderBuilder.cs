using System.Text;

using UnityEngine;

using bririlin.unity.ui;

using Graphics = bririlin.unity.ui.Graphics;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// Works out which shader a draw needs (textured or not, vertex colours, alpha, clip region,
	/// draw order, buffer clears, blend mode) and names it; the name is the shader's key in the
	/// ShaderManager and the MaterialManager.
	/// </summary>
	public class ShaderBuilder
	{
		/** The draw takes no vertex colours: the material colour alone tints it. */
		public bool untiColor;

		private bool texture_;
		private bool alpha_;
		private bool clipRegion_;
		private int opaTransOrder_;
		private bool clearDepth_;
		private bool clearColor_;
		private bool clearStencil_;
		private int blendMode_;
		private StringBuilder name_ = new StringBuilder();

		public void Init(Graphics g, Image image, Color[] colors, float alpha, bool clipRegion, int opaTransOrder,
			bool clearDepth, bool clearColor, bool clearStencil)
		{
			texture_ = image != null;
			untiColor = colors == null;
			alpha_ = alpha < 0.99f || (image != null && image.GetAlphaType() != 0);
			clipRegion_ = clipRegion;
			opaTransOrder_ = opaTransOrder;
			clearDepth_ = clearDepth;
			clearColor_ = clearColor;
			clearStencil_ = clearStencil;
			blendMode_ = g.blendMode_;
		}

		public string GetName()
		{
			name_.Length = 0;
			name_.Append("Bririlin/");
			name_.Append(texture_ ? "Texture" : "Color");
			if (!untiColor) name_.Append("-Vertex");
			if (alpha_) name_.Append("-Alpha");
			if (clipRegion_) name_.Append("-Clip");
			if (opaTransOrder_ != -1) name_.Append("-Order").Append(opaTransOrder_);
			if (clearDepth_) name_.Append("-ClearDepth");
			if (clearColor_) name_.Append("-ClearColor");
			if (clearStencil_) name_.Append("-ClearStencil");
			if (blendMode_ != Graphics.BLEND_NONE) name_.Append("-Blend").Append(blendMode_);
			return name_.ToString();
		}

		public Shader ToShader()
		{
			return Shader.Find(GetName());
		}
	}

	/// <summary>The shaders made so far, by name.</summary>
	public class ShaderManager
	{
		private static ShaderManager instance_;
		private System.Collections.Generic.Dictionary<string, Shader> shaders_ = new System.Collections.Generic.Dictionary<string, Shader>();

		public static ShaderManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new ShaderManager();
			}
			return instance_;
		}

		public Shader Find(string name)
		{
			Shader shader;
			return shaders_.TryGetValue(name, out shader) ? shader : null;
		}

		public void Regist(Shader shader)
		{
			shaders_[shader.name] = shader;
		}
	}

	/// <summary>How a draw's blend colour is applied; Keep bakes it into the material.</summary>
	public static class ColorBlendMode
	{
		public const int Keep = Graphics.BLEND_COLOR;
	}
}
