/*
 * Holds the main menu's scene references: spawn point, road, car park and store objects, three
 * camera spline paths, car selection buttons, best score label, dynamite purchase controls,
 * padlock and wheel prefabs. It has no behaviour of its own.
 */
#define VERBOSE
#define LOG_ENABLED

using UnityEngine;


public class MainMenuObject : MonoBehaviour
{
	public SpawnPos	spawnPos;
	public Autobahn autobahn;
	public GameObject carPark;
	public GameObject store;
	public SplinePath	cameraPathStart;
	public SplinePath	cameraPathCarPark;
	public SplinePath	cameraPathStore;
	public Transform tapToRaceText;
	public Transform carUpBtn;
	public Transform carDownBtn;
	public EasyFontTextMesh bestScoreLabel;
	public Checkbox buyDynamiteButton;
	public GameObject buyDynamiteLabel;
	public GameObject tntCrate;

	public Rotating padLock;

	public WheelPrefabCollection wheels;
}
