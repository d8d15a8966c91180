/*
 * Sets up a level with Level and then drives it with the string commands that Do and Repeat send:
 * ui calls, keys, axes, mouse positions, touches and waits. Each test then checks which cameras
 * run, the orbit and follow camera transforms, or the interface state in the status text that Do
 * returns. Active cameras are listed by name through FindObjectsOfType. In the stub, that call
 * skips objects that are not active in the hierarchy, so the list holds only the running cameras.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Camera switching, camera views, orbit and follow cameras, GUI hiding.</summary>
public class CameraTests
{
    /// <summary>
    /// Sorted, so assertions can compare the list with fixed arrays whatever order the scene holds
    /// its objects in.
    /// </summary>
    static string[] Active => Object.FindObjectsOfType(typeof(Camera)).Select(c => c.name).OrderBy(n => n).ToArray();

    [Fact]
    public void ChangeCameraLeavesOneActiveAndWraps()
    {
        Level();
        // Nine presses over eight cameras: the index goes 1 to 7, then 8 % 8 = 0, then 9 % 8 = 1.
        // Each time only that camera is active, which shows the wrap.
        for (int i = 1; i <= 9; i++)
        {
            Do("ui GUIController.ChangeCamera");
            Assert.Equal(i % 8, Train.TrainCameraIndex);
            Assert.Equal(new[] { Train.AllCameras[i % 8].name }, Active);
        }
        // Holding Vertical3 for half a second moves the index from 1 to 2, one step. ResetCamera
        // then goes back to index 0 with Main active.
        Do("axis Vertical3 1", "wait 0.5", "axis Vertical3 0");
        Assert.Equal(2, Train.TrainCameraIndex);
        Do("ui GUIController.ResetCamera");
        Assert.Equal(0, Train.TrainCameraIndex);
        Assert.Contains("Main", Active);
    }

    [Fact]
    public void CameraViewsSwitchFromTheMainCamera()
    {
        Level();
        // Each pair names a TrainController method, with its argument where it takes one, and the
        // camera that must replace Main.
        foreach (var (view, camera) in new[] { ("ToggleRearView", "Rear"), ("ToggleGroundView", "Ground"), ("ToggleCoachCabView true", "Inside0"), ("TopCameraView", "Top"), ("FrontCameraView", "Front") })
        {
            Do("ui TrainController." + view);
            Assert.Contains(camera, Active);
            Assert.DoesNotContain("Main", Active);
        }
        // A second FrontCameraView, straight after the first, brings Main back, and Rear stays
        // active beside it.
        Do("ui TrainController.FrontCameraView");
        Assert.Equal(new[] { "Main", "Rear" }, Active);
        Do("ui TrainController.ToggleInsiteCabView true", "wait 0.1");
        Assert.Equal(new[] { "Inside0", "Rear" }, Active);
        Assert.Equal(1, AudioListener.volume);
        Do("ui TrainController.ToggleInsiteCabView false");
        Assert.Equal(new[] { "Main", "Rear" }, Active);
        // After two W presses the cab view sets the listener volume to 0.6 instead of 1. Skip(1)
        // leaves out AllCabs' own Transform, which GetComponentsInChildren yields first.
        Do("key W", "key W", "ui TrainController.ToggleInsiteCabView true", "wait 0.1");
        Assert.Equal(0.6f, AudioListener.volume);
        Assert.All(Train.AllCabs.GetComponentsInChildren<Transform>().Skip(1), c => Assert.False(c.gameObject.activeSelf));
    }

    [Fact]
    public void OrbitCameraTurnsOnlyInTheMiddleAndZoomsWithinLimits()
    {
        Level();
        var orbit = Game.Find<BetterMouseOrbit>();
        // Only the centre of the stub's 1920x1080 screen (960, 540) turns the orbit; points near
        // each edge don't. A change of more than one degree counts as a turn.
        foreach (var (x, y, turns) in new[] { (960, 540, true), (100, 540, false), (1800, 540, false), (960, 150, false), (960, 950, false) })
        {
            Do($"mouse {x} {y}");
            var before = orbit.transform.rotation;
            Do("axis Mouse X 1", "axis Mouse X 0");
            Assert.Equal(turns, Quaternion.Angle(before, orbit.transform.rotation) > 1);
        }
        Do("mouse 960 540");
        var still = orbit.transform.rotation;
        Do("touch 20 0");
        Assert.True(Quaternion.Angle(still, orbit.transform.rotation) > 1);
        // Scrolls of +10 and -10 go far past the limits, so the distance clamps to 3 and then 15.
        // The last check allows two decimal places between the camera and its target.
        Do("axis Mouse ScrollWheel 10");
        Assert.Equal(3, orbit.distance);
        Do("axis Mouse ScrollWheel -10");
        Assert.Equal(15, orbit.distance);
        Assert.Equal(15, Vector3.Distance(orbit.transform.position, orbit.target.position), 2);
    }

    [Fact]
    public void FollowCameraFollowsWithinBoundsAndEasesAlongZ()
    {
        Level();
        // Six presses from index 0 reach index 6; the FollowCamera is then fetched through
        // Game.Find.
        Repeat("ui GUIController.ChangeCamera", 6);
        var follow = Game.Find<FollowCamera>();
        Do("wait 3");
        Assert.Equal(Train.transform.position.x, follow.transform.position.x, 15f);
        Assert.Equal(80, follow.transform.position.y, 1f);
        // A mouse near the bottom (y 1000) and then near the top (y 100) drive z into opposite
        // ranges, 140..170 and then -250..-200, after 5 and 8 seconds of easing.
        Do("mouse 960 1000", "wait 5");
        Assert.InRange(follow.transform.position.z, 140, 170);
        Do("mouse 960 100", "wait 8");
        Assert.InRange(follow.transform.position.z, -250, -200);
        // The target is far outside the bounds, yet x stops at 520 instead of 2000 and y stays at
        // 80 instead of -50, so both axes are held in.
        follow.target = new GameObject("Far").transform;
        follow.target.position = new Vector3(2000, -50, 0);
        Do("mouse 960 540", "wait 5");
        Assert.Equal(520, follow.transform.position.x, 1f);
        Assert.Equal(80, follow.transform.position.y, 1f);
    }

    [Fact]
    public void InterfaceHidesWhenIdleAndShowsOnClick()
    {
        Level();
        // After 6 idle seconds the status reads hidden; a click brings back the new canvas
        // together with the shared one.
        Assert.Contains("gui=hidden", Do("wait 6"));
        Assert.Contains("gui=CanvasNew+CanvasShared", Do("click"));
        // NewInterface=0 selects the older Canvas. It is still shown after 1 idle second, hidden
        // by 6, and mouse movement shows it again as a click does.
        Level("NewInterface=0");
        Assert.Contains("gui=Canvas+CanvasShared", Do("wait 1"));
        Assert.Contains("gui=hidden", Do("wait 5"));
        Assert.Contains("gui=Canvas+CanvasShared", Do("axis Mouse X 1"));
    }
}
