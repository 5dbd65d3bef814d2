/*
 * Drives the tutorial scene end to end: it opens the tutorial and watches two scripted demo loops
 * in which the ball is dragged right, swung left and released. It then tries the hand-over buttons
 * and the jump to the first level. Control of the ball passes between the demo and the player
 * through Selector.allowPlayerControl.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void TheTutorialDemoThrowsDragsAndReleasesThenHandsOver()
    {
        string save = Play.Start();
        Play.Menu.PlayTutorial();
        Host.Frame();
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.False(Play.Find<HelpPanelController>("HelpCanvas").PanelIsOpen());
        TutorialController tutorial = Play.Find<TutorialController>("TutorialController");
        GameController game = Play.Game;
        for (int loop = 1; loop <= 2; loop++)
        {
            // Between loops the fallen ball is put back at the start as a new player.
            Play.Until(() => game.player.GetComponent<LineController>().connected);
            Selector selector = game.player.GetComponent<Selector>();
            Assert.False(selector.allowPlayerControl);
            Assert.Equal(Vector3.zero, selector.jc.transform.position);
            // The demo drags to (3,0) and then to (-2,0), and each Until waits in turn, so this
            // order is enforced.
            Play.Until(() => selector.jc.nextPosition == 3 * Vector2.right);
            Play.Until(() => selector.jc.nextPosition == 2 * Vector2.left);
            Assert.True(selector.lc.connected);
            Play.Until(() => !selector.lc.connected);
            // The canvas is only expected once the line has been released.
            Play.Until(() => tutorial.tutorialCanvas.activeSelf);
        }

        tutorial.LetMeTry();
        Host.Frame();
        Assert.False(tutorial.letMeTryButton.activeSelf);
        Assert.True(tutorial.showMeAgainButton.activeSelf);
        Assert.True(game.player.GetComponent<Selector>().allowPlayerControl);
        tutorial.ShowMeAgain();
        Host.Frames(2);
        Assert.False(game.player.GetComponent<Selector>().allowPlayerControl);
        Assert.True(tutorial.letMeTryButton.activeSelf);

        tutorial.Level1();
        Host.Frame();
        Assert.Equal("LevelEditor", SceneManager.GetActiveScene().name);
        // Restarting with the value returned by the first Start shows that completing the tutorial
        // is recorded across a restart.
        Play.Start(save);
        Assert.True(Play.Data.tutorialComplete);
    }
}
