/*
 * Plays the GameKeoThaNew scene and checks the first question's picture, labels, colliders, round
 * text and voice, then drags items with Engine.Drag and checks where each one ends up. Each test
 * restarts the scene with TestApp.Start, so none depends on another's drags.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The drag-and-drop scene: items at y -250, zones 200 wide at (-150, 100) and (150, 100).
/// </summary>
public class DragAndDropTests
{
    [Fact]
    public void TheFirstQuestionShowsItsPictureItemsZonesRoundAndVoice()
    {
        TestApp.Start("GameKeoThaNew");
        Assert.Equal("picture_cat", TestApp.Find<Image>("Question").sprite.name);
        Assert.Equal("1/2", TestApp.Find<Text>("Round").text);
        Transform items = Engine.Find("Items").transform;
        // Each item's first child holds its label; the items are built in the order cat, dog,
        // bird.
        Assert.Equal(new[] { "cat", "dog", "bird" }, Enumerable.Range(0, 3).Select(i => items.GetChild(i).GetChild(0).GetComponent<Text>().text));
        Assert.Equal(new Vector2(100, 100), items.GetChild(0).GetComponent<BoxCollider2D>().size);
        Assert.Equal("birds", Engine.Find("Zones").transform.GetChild(1).GetChild(0).GetComponent<Text>().text);
        Assert.Contains("play voice_cat", Engine.Reports);
        // Within a quarter second of frames, the first item has grown past scale 1.01.
        Engine.Run(0.25f);
        Assert.True(items.GetChild(0).localScale.x > 1.01f);
    }

    [Fact]
    public void AnItemOffEveryZoneGoesBackAndOneDroppedOnAZoneStaysThere()
    {
        TestApp.Start("GameKeoThaNew");
        GameObject dog = Engine.Find("Item(Clone)#2");
        // The zones span x from -250 to -50 and from 50 to 250, so an item dropped off both of
        // them returns to where it started, here (0, -250).
        Engine.Drag(dog, new Vector2(0, 150));
        Assert.Equal(new Vector3(0, -250, 0), dog.transform.localPosition);

        GameObject cat = Engine.Find("Item(Clone)");
        // Calling OnDrag alone fades the item to alpha 0.6, and the full drag-and-drop sets it
        // back to 1.
        cat.GetComponent<ItemGameKeoThaNew>().OnDrag(new PointerEventData());
        Assert.Equal(0.6f, cat.GetComponent<Image>().color.a, 3);
        Engine.Drag(cat, new Vector2(50, 400));
        Assert.Equal(new Vector3(-150, 150, 0), cat.transform.localPosition);
        Assert.Equal(1f, cat.GetComponent<Image>().color.a);
        // A drop on a zone sets the controller's boolStayTrigger, and within 0.05 seconds the
        // first zone has turned about z.
        Assert.True(GameKeoThaNewController.instante.boolStayTrigger);
        Engine.Run(0.05f);
        Assert.NotEqual(0f, Engine.Find("Zone(Clone)").transform.localEulerAngles.z);

        GameObject bird = Engine.Find("Item(Clone)#3");
        Engine.Drag(bird, new Vector2(-50, 120));
        Assert.Equal(new Vector3(200, -250, 0), bird.transform.localPosition);
    }

    [Fact]
    public void TheUpdateItemGoesBackToItsStartWhateverItLandsOn()
    {
        TestApp.Start("GameKeoThaNew");
        // Even when dropped onto a zone, the update item goes back to (350, -250) with its
        // CanvasGroup alpha at 1.
        GameObject item = Engine.Find("UpdateItem");
        Engine.Drag(item, new Vector2(-500, 350));
        Assert.Equal(new Vector3(350, -250, 0), item.transform.localPosition);
        Assert.Equal(1f, item.GetComponent<CanvasGroup>().alpha);
    }
}
