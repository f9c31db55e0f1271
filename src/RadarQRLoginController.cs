/*
 * Runs the research platform's QR login screen. The scan button starts the device camera, Update
 * decodes each camera frame with the ZXing reader, and the first decoded code goes to
 * RadarRegistrationHandler.Register. Register answers through LoginSuccess, which records the
 * login and moves on to the begin-test screen, or through LoginFailed, which brings back the scan
 * button with a message. The screen controller's on and off actions run Setup and StopScan.
 */
using UnityEngine;
using UnityEngine.UI;
using ZXing;

public class RadarQRLoginController : MonoBehaviour
{
    public Text statusText;
    public Text startScanBtnText;
    public Text showTextLoginBtnText;
    public GameObject startScanBtn;
    public GameObject waitingIndicator;

    private WebCamTexture cameraTexture;
    private BarcodeReaderGeneric barcodeReader = new BarcodeReaderGeneric();

    void Awake()
    {
        // Added with += so that any handlers already on the screen's actions stay in place.
        GetComponent<MenuScreenAnimController>().onAction += Setup;
        GetComponent<MenuScreenAnimController>().offAction += StopScan;
    }

    public void StartScan()
    {
        // With no camera, the scan button stays visible and only the message changes.
        if (WebCamTexture.devices.Length == 0)
        {
            statusText.text = AppManager.GetString(Strings.S.RADARCameraAccessFailed);
            return;
        }

        statusText.text = string.Empty;
        startScanBtn.SetActive(false);
        // A texture made without a device name uses the default camera.
        cameraTexture = new WebCamTexture();
        cameraTexture.Play();
    }

    void Update()
    {
        // Every camera frame is decoded until one holds a code; the scan then stops, so a code is
        // registered once.
        if (cameraTexture == null || !cameraTexture.isPlaying)
        {
            return;
        }

        Result result = barcodeReader.Decode(LuminanceSource(cameraTexture));
        if (result == null)
        {
            return;
        }

        StopScan();
        // The indicator stays up until a callback runs: LoginFailed hides it, and LoginSuccess
        // leaves for another screen.
        waitingIndicator.SetActive(true);
        statusText.text = AppManager.GetString(Strings.S.RADARRegistering);
        RadarRegistrationHandler.Register(result.Text, LoginSuccess, LoginFailed);
    }

    /// <summary>
    /// The camera frame as RGB rows from the top, the order the reader expects; the engine's pixels
    /// start at the bottom row.
    /// </summary>
    private static RGBLuminanceSource LuminanceSource(WebCamTexture texture)
    {
        Color32[] pixels = texture.GetPixels32();
        int width = texture.width, height = texture.height;
        // Three bytes per pixel: a 640 by 480 frame gives 921,600 bytes.
        byte[] rgb = new byte[pixels.Length * 3];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Output row y reads engine row height - 1 - y, so with a height of 480, output
                // row 0 comes from pixel row 479.
                Color32 c = pixels[(height - 1 - y) * width + x];
                int i = (y * width + x) * 3;
                rgb[i] = c.r;
                rgb[i + 1] = c.g;
                rgb[i + 2] = c.b;
            }
        }
        return new RGBLuminanceSource(rgb, width, height, RGBLuminanceSource.BitmapFormat.RGB24);
    }

    private void StopScan()
    {
        // With no scan running this does nothing, so Setup and the off action can call it at any
        // time.
        if (cameraTexture != null)
        {
            cameraTexture.Stop();
            cameraTexture = null;
        }
    }

    private void LoginSuccess(RadarRegistrationHandler.Warnings warning)
    {
        PlayerPrefs.SetInt("RadarLoggedIn", 1);
        // CODE409 still counts as a login; the flag is left for RadarBeginTestController to read.
        if (warning == RadarRegistrationHandler.Warnings.CODE409)
        {
            RadarBeginTestController.notifyReRegistered = true;
        }
        MenuManager.ShowScreen("RadarBeginTestScreen");
    }

    private void LoginFailed(RadarRegistrationHandler.Errors error)
    {
        waitingIndicator.SetActive(false);
        startScanBtn.SetActive(true);
        // A code that is neither a URL nor JSON gets its own message; the others are the text
        // login's.
        if (error == RadarRegistrationHandler.Errors.QRCODE)
        {
            statusText.text = AppManager.GetString(Strings.S.RADARInvalidQRCode);
        }
        else if (error == RadarRegistrationHandler.Errors.REFRESH_TOKEN)
        {
            statusText.text = AppManager.GetString(Strings.S.RADARInvalidToken);
        }
        else if (error == RadarRegistrationHandler.Errors.CODE410)
        {
            statusText.text = AppManager.GetString(Strings.S.RADARCode410);
        }
        else
        {
            statusText.text = AppManager.GetString(Strings.S.RADARCheckConnection);
        }
    }

    private void Setup()
    {
        // Stops any camera left running from an earlier visit and clears its status message.
        StopScan();
        waitingIndicator.SetActive(false);
        startScanBtn.SetActive(true);
        statusText.text = string.Empty;

        startScanBtnText.text = AppManager.GetString(Strings.S.RADARStartScan);
        showTextLoginBtnText.text = AppManager.GetString(Strings.S.RADARShowTextLogin);
    }
}
