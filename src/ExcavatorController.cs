/*
 * Drives an excavator. While the rigidbody's forward speed exceeds 0.01 it only scrolls the track
 * textures and stops the hydraulic sound. When still, it slews the tower and tilts the boom, small
 * arm and scoop around local X, within limits measured from their starting angles. Update clears
 * playHydraulicSound each frame, and a move sets it again. The sound only starts or stops when
 * that flag differs from currentHydraulicStatus.
 */
using UnityEngine;
using CnControls;

public class ExcavatorController : MonoBehaviour
{
    [SerializeField]
    Transform holeArm, smallArm,scoop,tower;
    [SerializeField]
    Material leftTrack, rightTrack;
    [SerializeField]
    string armInputAxis, smallArmInputAxis,scoopInputAxis;
    [SerializeField]
    AudioSource hydraulicSound;
    float initialHoleArmAngle, initialSmallArmAngle, initialScoopAngle;
    float speedOfExcavator=20f, speedOfArm=20f, speedOfScoop=50f;
    float holeArmMaxAngle=25f, holeArmMinAngle=-25f;
    float smallArmMaxAngle = 20f, smallArmMinAngle = -75f;
    float scoopMaxAngle = 70f, scoopMinAngle = -70f;
    private bool playHydraulicSound;
    private bool currentHydraulicStatus;
    Construction.GUIController guiController;

    void Start () {
        // DeltaAngle maps the 0 to 360 Euler reading into -180 to 180. A starting X of 350 is
        // stored as -10, which puts the boom limits at -35 and 15.
        initialHoleArmAngle = Mathf.DeltaAngle(0f, holeArm.localEulerAngles.x);
        initialSmallArmAngle = Mathf.DeltaAngle(0f, smallArm.localEulerAngles.x);
        initialScoopAngle = Mathf.DeltaAngle(0f, scoop.localEulerAngles.x);
        currentHydraulicStatus = false;
        var car = GetComponent<Construction.Car>();
        if (car != null)
        {
            car.SetChangeModeFunc(mode =>
            {
                // In work mode the rigidbody is kinematic, so physics no longer moves it. In any
                // other mode it is dynamic again.
                GetComponent<Rigidbody>().isKinematic = (mode == Construction.DrivingMode.WorkMode);

            });
        }
    }
	void Update () {
        float velocity = Vector3.Dot(
            GetComponent<Rigidbody>().velocity,
            gameObject.transform.forward
        );
        // Returning here skips all arm input while moving. Resetting currentHydraulicStatus lets
        // the sound start again once the machine stops and a joint moves.
        if (Mathf.Abs(velocity) > 0.01f)
        {
            ApllyTrackOffset();
            HydraulicSound(false);
            currentHydraulicStatus = false;
            return;
        }
        playHydraulicSound = false;
        float connectedAxis = CnInputManager.GetAxis("ExcavatorHorizontal");
        if (connectedAxis != 0)
        {
            var rotValue = tower.transform.localEulerAngles;
            rotValue.y += speedOfExcavator * connectedAxis * Time.deltaTime;
            tower.transform.localEulerAngles = rotValue;
            playHydraulicSound = true;
        }

        float axis = CnInputManager.GetAxis(armInputAxis);
        float smallAxis = CnInputManager.GetAxis(smallArmInputAxis);
        float scoopAxis = CnInputManager.GetAxis(scoopInputAxis);
 
        ApllyRotationTransform(axis, holeArm, initialHoleArmAngle + holeArmMinAngle, holeArmMaxAngle+ initialHoleArmAngle, speedOfArm);
        ApllyRotationTransform(smallAxis, smallArm, initialSmallArmAngle + smallArmMinAngle, smallArmMaxAngle + initialSmallArmAngle, speedOfArm);
        ApllyRotationTransform(scoopAxis, scoop, initialScoopAngle + scoopMinAngle, scoopMaxAngle + initialScoopAngle, speedOfScoop);
        // Comparing with the last applied status keeps Play from being called every frame, which
        // would restart the clip.
        if (currentHydraulicStatus != playHydraulicSound)
        {
            HydraulicSound(playHydraulicSound);
            currentHydraulicStatus = playHydraulicSound;
        }
    }
    private void ApllyRotationTransform(float axis, Transform rotator, float minAngle, float maxAngle, float speed)
    {
        // Euler X reads 0 to 360, so values above 180 are shifted down to compare with the signed
        // limits. For example, 300 becomes -60.
        float realXAngle = rotator.transform.localEulerAngles.x > 180 ? rotator.transform.localEulerAngles.x - 360 : rotator.transform.localEulerAngles.x;
        // Negative input beyond the 0.6 dead zone raises X, and positive input lowers it. The
        // limit is checked before the step, so a frame can pass the limit by up to speed times
        // deltaTime.
        if(axis < -0.6f && realXAngle < maxAngle)
        {
            rotator.transform.localEulerAngles = new Vector3(rotator.transform.localEulerAngles.x + speed * Time.deltaTime, rotator.transform.localEulerAngles.y, rotator.transform.localEulerAngles.z);
            playHydraulicSound = true;
        }
        else if(axis > 0.6f && realXAngle > minAngle)
        {
            rotator.transform.localEulerAngles = new Vector3(rotator.transform.localEulerAngles.x - speed * Time.deltaTime, rotator.transform.localEulerAngles.y, rotator.transform.localEulerAngles.z);
            playHydraulicSound = true;
        }

    }
    private void HydraulicSound(bool enable)
    {
        if(enable)
        {
            hydraulicSound.Play();
        }
        else
        {
            hydraulicSound.Stop();
        }
    }
    private void ApllyTrackOffset()
    {
        float connectedAxisY = CnInputManager.GetAxis("ExcavatorMovingVertical");
        float connectedAxisX = CnInputManager.GetAxis("ExcavatorMovingHorizontal");
        // With no vertical input Mathf.Sign returns 1, so the texture still scrolls forward. Turning
        // speeds up one track and slows the other.
        float offset = GetComponent<Rigidbody>().velocity.magnitude * Time.deltaTime;
        leftTrack.mainTextureOffset += new Vector2(0f, offset * (Mathf.Sign(connectedAxisY) + connectedAxisX));
        rightTrack.mainTextureOffset += new Vector2(0f, offset * (Mathf.Sign(connectedAxisY) - connectedAxisX));
    }
}
