// The map (ScreenMapTiles): the screen with its camera (away with the map while a level is on), the first level's
// frame and point that the screen copies for the others, the chapter points, the case button and the item that flies
// to it; the map's tile sheets and the levels' icons; the dialog and case windows.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {
    public static partial class Scenes {
        /// <summary>
        /// Registers the ScreenMap builder, then the sheets and window prefabs under the names that
        /// later Resources.Load calls use. Each sheet comes from Sprites, which loads the name plus
        /// an index from 0.
        /// </summary>
        static partial void RegisterMap() {
            SceneManager.Register("ScreenMap", Map);
            // Sprites("ground_", 6) loads ground_0 through ground_5 and files them together under
            // map/ground. The roads sheet in the same way has road_0 and road_1.
            Resources.RegisterAll("map/ground", Sprites("ground_", 6));
            Resources.RegisterAll("map/roads", Sprites("road_", 2));
            // One icon per level: the count follows Reg.LevelsTotal, so the sheet runs from icon_0
            // to the icon one below that total.
            Resources.RegisterAll("map_icons", Sprites("icon_", Reg.LevelsTotal));

            // two characters of two parts each; a click anywhere on the window goes to the next line
            Resources.RegisterPrefab("WindowDialog", go => {
                // At a hundredth of a unit per pixel, the 1366 by 768 layout spans about 13.66 by
                // 7.68 world units, the same scale the main screen's canvas uses.
                go.transform.localScale = new Vector3(0.01f, 0.01f, 1);
                go.AddComponent<Canvas>();
                go.AddComponent<CanvasGroup>();
                WDialog w = go.AddComponent<WDialog>();
                // SendMessage finds NextReply by name on the window's own object, so renaming that
                // method silently breaks the click. The lambda captures w, the component added
                // just above.
                go.AddComponent<Button>().onClick.AddListener(() => w.SendMessage("NextReply"));
                UI("Back", go.transform, 0, 0, 1366, 768, typeof(Image));
                for (int c = 1; c <= 2; c++) {
                    // c takes 1 and 2: Char1 sits at x -450 and Char2 at x 450. Each holds part0
                    // and part1, two full-size images stacked in the same place.
                    Transform ch = UI("Char" + c, go.transform, c == 1 ? -450 : 450, 50, 300, 500).transform;
                    for (int p = 0; p < 2; p++) UI("part" + p, ch, 0, 0, 300, 500, typeof(Image));
                }
                Set(w, "Reply", UIText("Reply", go.transform, 0, -250));
                Set(w, "PressAnywhere", UIText("PressAnywhere", go.transform, 0, -330));
            });
            // the case with its items, each showing its description under the pointer
            Resources.RegisterPrefab("WindowCase", go => {
                // Window builds the window around the component and passes back, through box, the
                // transform that the content below is placed in.
                WCase w = Window<WCase>(go, out Transform box);
                GameObject items = UI("Case", box, 0, 40, 700, 300, typeof(Image));
                for (int i = 1; i <= 2; i++) {
                    // x is -450 + 300 * i, so Item1 lands at -150 and Item2 at 150, inside the
                    // 700-wide case.
                    GameObject item = UI("Item" + i, items.transform, -450 + 300 * i, 0, 200, 200, typeof(Image));
                    // item_1 and item_2 are the same sprites the map's flying ItemCase gets as its
                    // Items.
                    item.GetComponent<Image>().sprite = Resources.Load<Sprite>("item_" + i);
                    // The hover id equals the sprite's index i, 1 or 2, so ShowDesc receives the
                    // number of the item under the pointer.
                    OnHover(item, w, i);
                }
                GameObject desc = UI("Desc", box, 0, 0, 400, 100, typeof(Image));
                UIText("Text", desc.transform, 0, 0, 400, 100);
                Set(w, "Case", items);
                Set(w, "Desc", desc);
                UIButton("ButtonOK", box, 0, -170, w.Continue);
            });
        }

        /// <summary>
        /// The EventTrigger is newly added, so its list starts empty and the two entries land at
        /// indexes 0 and 1. The listeners are attached by those indexes, so the two Add calls must
        /// stay in this order.
        /// </summary>
        static void OnHover(GameObject _item, WCase _w, int _id) {
            EventTrigger t = _item.AddComponent<EventTrigger>();
            t.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });
            // The lambda captures _id, so each item passes its own number rather than the loop's
            // last value.
            t.triggers[0].callback.AddListener(d => _w.ShowDesc(_id));
            t.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerExit });
            t.triggers[1].callback.AddListener(d => _w.HideDesc());
        }

        static void Map() {
            Events();
            ScreenMapTiles map = Obj("ScreenMap", null, 0, 0, typeof(ScreenMapTiles)).GetComponent<ScreenMapTiles>();
            Set(map, "MusicTracks", new[] { "music_map" });
            // Parenting the camera to the map's transform makes it follow the map object.
            SceneCamera().transform.SetParent(map.transform);

            // the frame: back (normal, pressed), number, icon, stars, description (title, time) and glow
            GameObject f = Clickable(SpriteObj("Frame", map.transform, 0, 0, "frame_map0"), 1);
            SpriteButtonFrameMap frame = f.AddComponent<SpriteButtonFrameMap>();
            // frame_map0 and frame_map1, in that order, as the frame's normal and pressed sprites.
            frame.sprites = Sprites("frame_map", 2);
            Set(frame, "labelNum", TextObj("Num", f.transform, -0.4f, 0.4f).GetComponent<TextMesh>());
            Set(frame, "icon", SpriteObj("Icon", f.transform).GetComponent<SpriteRenderer>());
            GameObject stars = Obj("Stars", f.transform, 0, -0.45f);
            for (int i = 1; i <= 3; i++) SpriteObj("Star" + i, stars.transform, 0, 0, "star");
            Set(frame, "stars", stars);
            GameObject desc = SpriteObj("Desc", f.transform, 0, 0.8f, "frame_desc");
            Set(frame, "title", TextObj("Title", desc.transform, 0, 0.1f).GetComponent<TextMesh>());
            Set(frame, "time", TextObj("Time", desc.transform, 0, -0.1f).GetComponent<TextMesh>());
            desc.SetActive(false);
            Set(frame, "desc", desc);
            // Index 0 is the lock icon and index 1 the next icon.
            Set(frame, "icons", new[] { Resources.Load<Sprite>("frame_lock"), Resources.Load<Sprite>("frame_next") });
            Set(frame, "glow", SpriteObj("Glow", f.transform, 0, 0, "frame_glow"));
            Set(map, "Frame", frame);

            // the point: its sprite by the stars (0..3), its number; it opens its level
            GameObject p = Clickable(SpriteObj("Point", map.transform, 0, 0, "point_0"), 0.5f);
            TextObj("Num", p.transform, 0, 0);
            ButtonMapPoint point = p.AddComponent<ButtonMapPoint>();
            // Four sprites, point_0 to point_3, one for each star count.
            point.sprites = Sprites("point_", 4);
            point.onUp = "OpenLevel";
            // The point's parent is its own object, so it is named as the receiver of OpenLevel.
            // The chapter points leave parent unset.
            point.parent = p;
            Set(map, "Point", point);

            for (int i = 1; i <= 2; i++) {
                // x is -7 + 0.8 * i: Chapter1 at -6.2 and Chapter2 at -5.4, both at y 3.3.
                ButtonPoint chapter = Clickable(SpriteObj("Chapter" + i, map.transform, -7f + 0.8f * i, 3.3f, "chapter_0"), 0.6f).AddComponent<ButtonPoint>();
                chapter.sprites = Sprites("chapter_", 2);
                chapter.onUp = "OpenChapter";
            }
            SpriteButton box = Clickable(SpriteObj("ButtonCase", map.transform, 4.9f, -2f, "case"), 0.8f).AddComponent<SpriteButton>();
            // An empty array rather than null. The case button is given no state sprites.
            box.sprites = new Sprite[0];
            box.onUp = "OpenCase";

            GameObject item = Obj("ItemCase", map.transform);
            ItemCase ic = item.AddComponent<ItemCase>();
            Set(ic, "Light", SpriteObj("Light", item.transform, 0, 0, "item_light").GetComponent<SpriteRenderer>());
            Set(ic, "Item", SpriteObj("Item", item.transform).GetComponent<SpriteRenderer>());
            // The same item_1 and item_2 that the case window shows, in the same order.
            Set(ic, "Items", new[] { Resources.Load<Sprite>("item_1"), Resources.Load<Sprite>("item_2") });
            item.SetActive(false);
            Set(map, "Item", ic);
        }
    }
}
