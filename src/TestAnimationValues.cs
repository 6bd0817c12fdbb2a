/*
 * Test driver that reads three sliders each frame (aim angle, move direction and move speed),
 * turns two indicator transforms to match them and passes the values to TestPlayerAnimations. It
 * also runs two cooldowns that refill from 0 to 1 over _cooldownRate seconds; keys 1 and 2 restart
 * them and key 3 toggles hasTarget. Each frame it passes the range, the target state and the
 * cooldown state to AimLineUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestAnimationValues : MonoBehaviour
{
    public Slider aimDirectionSlider;
    public Slider moveDirectionSlider;
    public Slider moveSpeedSlider;
    public Transform aimIndicator;
    public Transform moveIndicator;
    public TestPlayerAnimations testPlayerAnimations;
    public Transform animationBase;

    [Header("Aim Line Values")]
    public AimLineUI aimLineUI;
    float _range = 600f;
    public bool hasTarget;
    public bool isOnGround;
    [Range(0f, 10f)]
    public float arcHeight;
    float _cooldown1 = 1;
    float _cooldown2 = 1;
    float _cooldownRate = 4;

    public void SetRange(float range)
    {
        // A range of zero or less hides the aim line, and any positive range shows it.
        if (range > 0)
            aimLineUI.Show();
        else
            aimLineUI.Hide();

        _range = range;
    }

    public void SetCooldown(float cooldownRate)
    {
        _cooldownRate = cooldownRate;
    }

    public void Awake()
    {

        aimLineUI.Hide();

    }
    // Update is called once per frame
    void Update()
    {
        float aimAngle = aimDirectionSlider.value;
        float moveDirection = moveDirectionSlider.value;
        float moveSpeed = moveSpeedSlider.value;

        Vector3 rot = moveIndicator.transform.eulerAngles;
        // The value is negated because a positive z rotation turns counterclockwise, while the
        // sin/cos heading in TestPlayerAnimations turns clockwise (90 points to +x).
        rot.z = moveDirection * -1;
        moveIndicator.transform.eulerAngles = rot;
        rot = aimIndicator.transform.eulerAngles;
        rot.z = aimAngle * -1;
        aimIndicator.transform.eulerAngles = rot;

        testPlayerAnimations.SetAimAngle(aimAngle);
        testPlayerAnimations.SetMovement(moveDirection, moveSpeed);


        // With a rate of 4 and a deltaTime of 0.5, this adds 0.125, so a cooldown restarted at 0
        // is back at 1 after 4 seconds. The Min calls below cap it at 1.
        _cooldown1 += Time.deltaTime / _cooldownRate;
        _cooldown2 += Time.deltaTime / _cooldownRate;
        _cooldown1 = Mathf.Min(1, _cooldown1);
        _cooldown2 = Mathf.Min(1, _cooldown2);

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            _cooldown1 = 0;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            _cooldown2 = 0;
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            hasTarget = !hasTarget;
        }
        aimLineUI.SetLine(aimAngle, _range, hasTarget, arcHeight, _range, !isOnGround);
        bool isCool = _cooldown1 + _cooldown2 > 0;
        aimLineUI.UpdateCrosshair(hasTarget, isCool);
    }
}
