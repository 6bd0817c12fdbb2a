/*
 * Drives a Spine skeleton on four tracks, using an aim angle and a movement vector set through
 * SetAimAngle and SetMovement. Each Update flips the skeleton horizontally to follow the aim
 * heading. UpdateAnimation then chooses a base animation from facing and movement, a modifier
 * while moving, an aim pose from the angle folded into 0..180, and a draw order animation. All
 * animation names come from the current GunmancerAnimationSet. SetAnimationData swaps that set and
 * resets the skeleton. A debug text box lists what each track is playing.
 */
using Spine.Unity;
using TMPro;
using Unity.Mathematics;
using UnityEngine;

public class TestPlayerAnimations : MonoBehaviour
{
    [SerializeField] SkeletonAnimation _skeleton;

    // Animation Data Sets

    [SerializeField] GunmancerAnimationSet _animationData;
    [SerializeField] GunmancerAnimationSet _pistolAnimationData;
    [SerializeField] GunmancerAnimationSet _rifleAnimationData;
    [SerializeField] GunmancerAnimationSet _uziAnimationData;
    [SerializeField] GunmancerAnimationSet _shotgunAnimationData;
    [SerializeField] GunmancerAnimationSet _mortarAnimationData;

    [Header("Debug")]
    [SerializeField] TextMeshProUGUI _animationBox;

    /// <summary>
    /// This is a squared threshold, so any speed below 0.05 counts as idle.
    /// </summary>
    private const float SPEED_SQR_THRESHOLD = 0.0025f;
    private const float FACING_THRESHOLD = 0.1f;
    private const int BASE_TRACK = 0;
    private const int AIM_TRACK = 1;
    private const int MODIFIER_TRACK = 2;
    private const int DRAW_ORDER_TRACK = 3;
    /// <summary>
    /// These are the upper bounds of the aim bands used by SetAim on the folded angle: below 22.5
    /// selects aimAngle1, and 147.5 or more selects aimAngle5.
    /// </summary>
    private const float ANGLE1 = 22.5f;
    private const float ANGLE2 = 67.5f;
    private const float ANGLE3 = 112.5f;
    private const float ANGLE4 = 147.5f;

    private Vector3 _aimPosition;
    private Vector3 _heading;
    private Vector3 _velocity;
    private float _aimAngle;
    private GunmancerAnimationSet _currentAnimationData;

    private void Start()
    {
        _currentAnimationData = _animationData;
    }

    protected void Update()
    {
        // Replaces the heading set by SetMovement with the aim direction. Facing and the backpedal
        // test therefore follow the aim, and movement enters only through _velocity.
        _heading = _aimPosition.normalized;

        // The ±0.1 dead zone leaves ScaleX unchanged while aiming almost straight up or down.
        // Aiming left gives 1 and aiming right gives -1.
        if (_heading.x < -FACING_THRESHOLD)
        {
            _skeleton.skeleton.ScaleX = 1;
        }
        else if (_heading.x > FACING_THRESHOLD)
        {
            _skeleton.skeleton.ScaleX = -1;
        }

        UpdateAnimation(_heading, _velocity);

        var animationTracks = _skeleton.state.Tracks;
        string debugInfo = "";
        for (int i = 0; i < animationTracks.Count; i += 1)
        {
            debugInfo += $"Track {i}: " + animationTracks.Items[i] + " \n";
        }

        _animationBox.text = debugInfo;
    }

    private void ResetSkeleton()
    {
        // Clears every track and applies the setup pose at once, so the next Update starts every
        // track from the new set.
        _skeleton.state.ClearTracks();
        _skeleton.skeleton.SetToSetupPose();
        _skeleton.Update(0);
    }

    private void UpdateAnimation(Vector2 heading, Vector2 velocity)
    {
        // Handle base animations with velocity for legs
        string baseAnimation;
        // With SetAimAngle, an angle of 180 gives y = -1 and counts as forward, while 0 gives y =
        // 1 and counts as backward.
        bool isFacingForward = heading.y <= 0;
        bool isMoving = velocity.sqrMagnitude >= SPEED_SQR_THRESHOLD;
        if (!isMoving)
        {
            // Idle Base Animations
            baseAnimation = isFacingForward ? _currentAnimationData.data.idleForward : _currentAnimationData.data.idleBackward;
        }
        else
        {
            // A negative dot means moving against the aim. For example, aiming at 0 and moving at
            // 180 with speed 1 gives a dot of -1, which selects a backpedal animation.
            bool isGettingFurtherFromAim = Vector2.Dot(velocity, heading) < 0;
            if (isFacingForward)
            {
                baseAnimation = isGettingFurtherFromAim ? _currentAnimationData.data.backpedalForward : _currentAnimationData.data.runForward;
            }
            else
            {
                baseAnimation = isGettingFurtherFromAim ? _currentAnimationData.data.backpedalBackward : _currentAnimationData.data.runBackward;
            }
        }

        // Don't update if we are already playing an animation
        if (baseAnimation != _skeleton.AnimationName && !string.IsNullOrEmpty(baseAnimation))
        {
            // The AnimationName check stops the looping base animation from restarting every
            // frame. An empty name leaves the track as it is.
            _skeleton.state.SetAnimation(BASE_TRACK, baseAnimation, true);
        }

        // Update modifiers
        SetModifiers(isMoving);

        // Update aim track
        SetAim(ConvertAngleTo180(_aimAngle));

        // Update draw order
        SetDrawOrder(isFacingForward, isMoving);
    }

    /// <summary>
    /// Skips the call when the track already plays this name. Otherwise an empty name clears the
    /// track and any other name starts it.
    /// </summary>
    private void PlayAnimationOnTrack(int track, string animationName, bool loop)
    {
        // Don't update if we are already playing an animation
        if (track < _skeleton.state.Tracks.Count)
        {
            // Prevent from playing the same animation twice requiring no loop for aim.
            var animationTrack = _skeleton.state.Tracks.Items[track];
            // A track entry can be null for a track that was never set or has been cleared.
            if (animationTrack is not null && animationTrack.ToString() == animationName)
            {
                return;
            }
        }

        if (!string.IsNullOrEmpty(animationName))
        {
            _skeleton.state.SetAnimation(track, animationName, loop);
        }
        else
        {
            _skeleton.state.ClearTrack(track);
        }

    }

    private void SetModifiers(bool isRunning)
    {
        // When not running the name stays empty, so the modifier track is cleared.
        string animation = "";
        if (isRunning)
        {
            animation = _currentAnimationData.aim.data.runningAimModifier;
        }

        if (!string.IsNullOrEmpty(animation))
        {
            PlayAnimationOnTrack(MODIFIER_TRACK, animation, true);
        }
        else
        {
            _skeleton.state.ClearTrack(MODIFIER_TRACK);
        }
    }

    /// <summary>
    /// Symetrical across horizontal and vertical relative to 
    /// </summary>
    /// <param name="angle"></param>
    private float ConvertAngleTo180(float angle)
    {
        // [0, 360] -> [0, 180]

        // Map 360 to 0 degrees
        if (angle >= 360)
        {
            // C# % keeps the sign of the left operand, so a negative angle stays negative here;
            // the +360 below moves it into range. For example, -90 becomes 270, which folds to 90.
            angle %= 360;
        }
        if (angle < 0)
        {
            angle %= 360;
            angle += 360; // Map -90 to 270
        }

        // Folding makes angles that mirror each other left and right select the same pose, since
        // the facing flip handles the side. For example, 190 becomes 170 and 360 becomes 0.
        if (angle > 180) // x > 180   -->  x - 360 = -x
        {
            angle = 360 - angle; // Map 190 to 170
        }
        return angle;
    }

    /// <summary>
    /// For example, 100 is below 112.5 but not below 67.5, so it selects aimAngle3.
    /// </summary>
    private void SetAim(float angle_0_180)
    {
        string animation;
        if (angle_0_180 < ANGLE1)
        {
            animation = _currentAnimationData.aim.data.aimAngle1;
        }
        else if (angle_0_180 < ANGLE2)
        {
            animation = _currentAnimationData.aim.data.aimAngle2;
        }
        else if (angle_0_180 < ANGLE3)
        {
            animation = _currentAnimationData.aim.data.aimAngle3;
        }
        else if (angle_0_180 < ANGLE4)
        {
            animation = _currentAnimationData.aim.data.aimAngle4;
        }
        else
        {
            animation = _currentAnimationData.aim.data.aimAngle5;
        }

        PlayAnimationOnTrack(AIM_TRACK, animation, true);
    }

    private void SetDrawOrder(bool facingForward, bool isMoving)
    {
        string drawOrderAnimation;
        if (isMoving)
        {
            // There are four draw order names, chosen by facing forward or back and by moving or
            // still.
            drawOrderAnimation = facingForward ? _currentAnimationData.data.drawOrderFrontMoving : _currentAnimationData.data.drawOrderBackMoving;
        }
        else
        {
            drawOrderAnimation = facingForward ? _currentAnimationData.data.drawOrderFront : _currentAnimationData.data.drawOrderBack;
        }
        if (!string.IsNullOrEmpty(drawOrderAnimation))
        {
            PlayAnimationOnTrack(DRAW_ORDER_TRACK, drawOrderAnimation, true);
        }
        else
        {
            _skeleton.state.ClearTrack(DRAW_ORDER_TRACK);
        }
    }

    // Debug functions

    /// <summary>
    /// Sets the animation data for a weapon loadout.
    /// </summary>
    /// <param name="i"></param>
    public void SetAnimationData(int i)
    {
        // Request a reset of the animations

        ResetSkeleton();

        // The index order is 0 default, 1 pistol, 2 shotgun, 3 uzi, 4 rifle, 5 mortar, which
        // differs from the field order. Any other value keeps the current set, but the skeleton is
        // still reset.
        switch (i)
        {
            case 0:
                _currentAnimationData = _animationData;
                break;
            case 1:
                _currentAnimationData = _pistolAnimationData;
                break;
            case 2:
                _currentAnimationData = _shotgunAnimationData;
                break;
            case 3:
                _currentAnimationData = _uziAnimationData;
                break;
            case 4:
                _currentAnimationData = _rifleAnimationData;
                break;
            case 5:
                _currentAnimationData = _mortarAnimationData;
                break;
        }
    }

    /// <summary>
    /// Debug function to set slider values.
    /// </summary>
    /// <param name="angleInDegree"></param>
    public void SetAimAngle(float angleInDegree)
    {
        _aimAngle = angleInDegree;
        // Angles run clockwise from +y: 0 gives (0, 1) and 90 gives (1, 0).
        _aimPosition = new Vector3(Mathf.Sin(angleInDegree / 180 * Mathf.PI), Mathf.Cos(angleInDegree / 180 * Mathf.PI));
    }

    public void SetMovement(float angleInDegree, float moveSpeed)
    {
        _heading = new Vector3(Mathf.Sin(angleInDegree / 180 * Mathf.PI), Mathf.Cos(angleInDegree / 180 * Mathf.PI));
        // The unit heading is scaled by the speed, so the velocity's length equals moveSpeed.
        _velocity = moveSpeed * _heading;
    }
}
