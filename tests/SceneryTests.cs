/*
 * Exercises the camera rig, zoom, fence, credits copy and dropdown sample by driving a Play
 * session with scripted input and reading scene objects back. The rig's private pullers list is
 * read through reflection, so these tests break if that field is renamed or stops being an IList.
 * Each test builds its own session, either Level0 or a bare start menu.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class SceneryTests
{
    [Fact]
    public void CameraAnchorFollowsPullersAndCursorAndADisabledPullerFadesOut()
    {
        var play = Play.Level0();
        // The pullers field is read once, and the same list object is checked again later, so
        // removals must happen in place.
        var pullers = (IList)typeof(CameraRig).GetField("pullers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Play.All<CameraRig>().Single());
        Assert.Single(pullers);
        play.Do("mouse 1300 540", "wait 1");
        var ray = Camera.main.ScreenPointToRay(new Vector3(1300, 540, 0));
        new Plane(Vector3.up, Vector3.zero).Raycast(ray, out var enter);
        // The anchor should sit halfway to the cursor's ground hit. For example, a hit at (4, 0,
        // 2) puts the anchor near (2, 0, 1).
        Assert.True(Vector3.Distance(ray.GetPoint(enter) / 2, Play.Find("Camera Anchor").transform.position) < 0.05f);

        Play.Find("Map Anchor").GetComponent<CameraAnchor>().enabled = false;
        // A disabled anchor is still in the list after 0.9 s and gone after 1.1 s, so it fades out
        // over roughly one second.
        play.Do("wait 0.9");
        Assert.Single(pullers);
        play.Do("wait 0.2");
        Assert.Empty(pullers);
    }

    [Fact]
    public void AnchorsLeavingTogetherAreBothRemovedAndADestroyedOneIsSkipped()
    {
        var play = Play.Level0();
        var pullers = (IList)typeof(CameraRig).GetField("pullers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Play.All<CameraRig>().Single());
        var (a, b) = (new GameObject("A").AddComponent<CameraAnchor>(), new GameObject("B").AddComponent<CameraAnchor>());
        // Three pullers means the one already in the level plus A and B, each registered as soon
        // as its component is added.
        Assert.Equal(3, pullers.Count);
        a.enabled = false;
        Object.Destroy(b.gameObject);
        play.Do("wait 0.1", "mouse 1300 540", "wait 0.5");
        // The anchor still moves toward the cursor while one puller is disabled and another is
        // destroyed, so the destroyed entry must not stop the update.
        Assert.True(Play.Find("Camera Anchor").transform.position.x > 1);
        play.Do("wait 0.6");
        Assert.Single(pullers);
    }

    [Fact]
    public void ZoomMovesTheFollowOffsetFromTheFirstOffset()
    {
        var play = Play.Level0();
        var follow = Play.All<CinemachineFollow>().Single();
        var first = follow.FollowOffset;
        play.Do("zoom 5");
        // The offset moves along the first offset's direction by the zoom amount.
        Assert.Equal(first + first.normalized * 5, follow.FollowOffset);
        Assert.True(Vector3.Distance(Play.Find("Camera Anchor").transform.position + follow.FollowOffset, Camera.main.transform.position) < 0.05f);
        play.Do("zoom -5");
        // The result is measured from the first offset, not the zoomed one. Cumulative zoom steps
        // would have returned to first.
        Assert.Equal(first - first.normalized * 5, follow.FollowOffset);
    }

    [Fact]
    public void FenceDrawsSegmentsAndBuildsColliders()
    {
        var play = Play.Level0();
        // Each entry is one segment matrix from the last instanced draw, and every segment is
        // drawn at unit scale.
        Assert.Equal(20 + 10, Graphics.LastInstancedMatrices.Count);
        Assert.Equal(new Vector3(1, 1, 1), Graphics.LastInstancedMatrices[0].lossyScale);
        var collider = Play.Find("[North Wall] Collider").GetComponent<BoxCollider>();
        Assert.Equal(new Vector3(1, 7, 40), collider.size);
        // The centre height of 3.5 is half the collider's height of 7, so the box rests on the
        // ground.
        Assert.Equal(new Vector3(0, 3.5f, 14), collider.transform.position);
        Assert.Null(Play.Find("[East Wall] Collider"));
    }

    [Fact]
    public void CopyTextFollowsTheCreditsLabel()
    {
        var play = Play.Level0();
        GameManager.AddCredits(7);
        // Level 0 starts with 100 credits, so adding 7 should show $107 on the copy label.
        Assert.Contains("[Credits Copy] $107", play.Do("wait 0.1"));
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrAnError()
    {
        var play = new Play();
        Assert.Contains("Selected values:\n1 - 2", play.Do("select 1 2", "click sample"));
        // Values of 0 and -1 count as no selection.
        Assert.Contains("Error: Please make a selection", play.Do("select 0 -1", "click sample"));
    }
}
