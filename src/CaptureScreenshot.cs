/*
 * Captures the screen into a texture and stamps a scaled logo onto a copy of it. After a short
 * delay on startup, the singleton scales the icon and its padding to the screen and caches the
 * icon's pixels as columns. TakeScreenshot captures the rendered frame, and
 * CreateScreenshotwithLogo then blends the cached icon onto a copy of that capture. The isDone
 * flag is shared by the startup work and by capture.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CaptureScreenshot : MonoBehaviour
{

	public static CaptureScreenshot instance;

	public CanvasScaler cs;

	public Texture2D iconTexture;
	public int iconPaddingX;
	public int iconPaddingY;
	Texture2D screenshotWithLogoTexture;

	public Texture2D ScreenshotWithLogoTexture
	{
		get
		{
			return screenshotWithLogoTexture;
		}
	}

	Texture2D screenshotTexture;

	public Texture2D ScreenshotTexture
	{
		get
		{
			return screenshotTexture;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}

		StartCoroutine(starter());
	}

	Color[][] iconPixels;

	IEnumerator starter()
	{
		yield return new WaitForSeconds(0.1f);
		// The scale is screen width over the canvas reference width: at 1080 over 720 it is 1.5,
		// so a padding of 20 becomes 30.
		float scale = Screen.width / cs.referenceResolution.x;
		iconPaddingX = (int)(iconPaddingX * scale);
		iconPaddingY = (int)(iconPaddingY * scale);

		iconTexture = ScaledTexture(iconTexture, (int)(iconTexture.width * scale), (int)(iconTexture.height * scale), FilterMode.Bilinear, true);

		Color[] pixels = iconTexture.GetPixels();
		iconPixels = new Color[iconTexture.width][];
		for (int i = 0; i < iconTexture.width; i++)
		{
			iconPixels[i] = new Color[iconTexture.height];
			for (int j = 0; j < iconTexture.height; j++)
			{
				// GetPixels is row by row from the bottom-left, so i + j * width gives column i,
				// row j.
				iconPixels[i][j] = pixels[i + j * iconTexture.width];
			}
		}
		isDone = true;
		Resources.UnloadUnusedAssets();
	}

	public void ClearScreenshots()
	{
		Destroy(screenshotTexture);
		Destroy(screenshotWithLogoTexture);
		Resources.UnloadUnusedAssets();
	}

	public void CreateScreenshotwithLogo()
	{
		if (screenshotWithLogoTexture != null)
		{
			Destroy(screenshotWithLogoTexture);
		}
		screenshotWithLogoTexture = new Texture2D(screenshotTexture.width, screenshotTexture.height, TextureFormat.RGB24, false);

		screenshotWithLogoTexture.SetPixels(screenshotTexture.GetPixels());


		// The raw capture is gone after this, so each logo image needs a fresh TakeScreenshot.
		Destroy(screenshotTexture);

		for (int x = 0; x < iconPixels.Length; x++)
		{
			for (int y = 0; y < iconPixels[x].Length; y++)
			{
				// Alpha 0 keeps the screenshot pixel and alpha 1 replaces it with the icon pixel.
				screenshotWithLogoTexture.SetPixel(iconPaddingX + x, iconPaddingY + y, Color.Lerp(screenshotWithLogoTexture.GetPixel(iconPaddingX + x, iconPaddingY + y), iconPixels[x][y], iconPixels[x][y].a));
			}
		}

		screenshotWithLogoTexture.Apply();
	}

	public void TakeScreenshot()
	{
		isDone = false;
		StartCoroutine(TakeScreenshotCoroutine());
	}

	public bool isDone;

	public IEnumerator TakeScreenshotCoroutine()
	{
		if (screenshotTexture != null)
		{
			Destroy(screenshotTexture);
		}
		// ReadPixels has to run after the frame is rendered, or it reads an incomplete image.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
		screenshotTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		screenshotTexture.Apply();
		isDone = true;
	}

	static RenderTexture rtt;

	public static Texture2D ScaledTexture(Texture2D src, int width, int height, FilterMode mode = FilterMode.Bilinear, bool isAsset = false)
	{
		Rect texR = new Rect(0, 0, width, height);
		GPUScale(src, width, height, mode);
		//Get rendered data back to a new texture
		Texture2D result = !isAsset ? new Texture2D(width, height, src.format, true) : new Texture2D(width, height, TextureFormat.ARGB32, true);
		result.Resize(width, height);
		// This reads from the render target that GPUScale left active.
		result.ReadPixels(texR, 0, 0, true);
		if (!isAsset)
		{
			// Asset textures are kept and get ARGB32 so that their alpha survives.
			Destroy(src);
		}

		RenderTexture.active = null;
		Destroy(rtt);
		return result;
	}

	static void GPUScale(Texture2D src, int width, int height, FilterMode fmode)
	{
		src.filterMode = fmode;
		src.Apply(true);

		rtt = new RenderTexture(width, height, 32);
		Graphics.SetRenderTarget(rtt);

		// Maps the unit square to the whole target, so the draw below stretches src across it.
		GL.LoadPixelMatrix(0, 1, 1, 0);

		// Clearing to transparent keeps uncovered or soft edges at alpha 0.
		GL.Clear(true, true, new Color(0, 0, 0, 0));
		Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
	}
}
