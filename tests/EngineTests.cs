/*
 * Starts the engine as a Mac player with an 800-pixel-wide screen and checks the startup results:
 * sound components, device type, resolution, mouse pointer type, text lookup, and a mouse press
 * reaching MEInput as PRESSED after one frame.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
	[Fact]
	public void EngineStartSetsDeviceResolutionTextsAndDrivesInput()
	{
		CEngine engine = Scene.Start(setup => { Application.platform = RuntimePlatform.OSXPlayer; Screen.width = 800; });
		Scene.Frames(2);
		Assert.True(engine.GetComponent<MESound>() != null && engine.GetComponent<AudioSource>() != null);
		Assert.Equal(MEDeviceType.MAC, CEngine.DeviceType);
		Assert.Equal(new Vector2(800, 768), CEngine.Resolution);
		Assert.Equal(POINTER_TYPE_t.MOUSE, MEInput.PointerType);
		Assert.Equal("Erreur réseau", METext.GetText("_networkError"));
		Input.mousePosition = new Vector3(10, 20, 0);
		Input.SetMouseButton(0, true);
		Scene.Frames(1);
		Assert.Equal(POINTER_STATE_t.PRESSED, MEInput.CurPointerInputs.state);
	}
}
