// The episode assets under Resources/EpisodeData: two home-story episodes with plain generated
// decoration slots (small prices but for the theme park's roller coaster, 3 items each: the select window
// shows three), their cutscenes and placeholder art.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Example
{
    public static class EpisodeAssets
    {
        static readonly string[] Episode1Slots =
        {
            "Fence", "Mailbox", "Bench", "Flower bed", "Lamp post", "Well", "Garden path", "Swing", "Tree",
            "Pond", "Bird house", "Porch", "Front door", "Windows", "Roof", "Chimney", "Shed", "Gate",
        };

        static readonly string[] Episode2Slots =
        {
            "Ticket booth", "Carousel", "Ferris wheel", "Snack stand", "Balloons", "Roller coaster",
        };

        // Registers the assets that Resources.Load asks for, once per engine run (they keep their
        // state across lobby loads, as loaded assets do).
        public static void Register()
        {
            if (Resources.Load<EpisodeData>(Path(1, 1)) != null)
                return;
            var slotAtlas = new SpriteAtlas();
            var characters = new CutsceneScript[]
            {
                new CutsceneScript { characterName = "Coco", textKey = "Our hometown burned down... Let's rebuild it together!", type = (EnumCharacter)1, pos = 1 },
                new CutsceneScript { characterName = "Kiki", textKey = "Drag the icon onto the spot to build there.", type = (EnumCharacter)2, pos = 2 },
            };
            // Episode 1-1 (code 10011): the first slot tutorial targets slot 1001113 at view position 17.
            Resources.Register(Path(1, 1), Episode(1, 1, Episode1Slots, slotAtlas, characters, 12));
            EpisodeData themePark = Episode(1, 2, Episode2Slots, slotAtlas, new[]
            {
                new CutsceneScript { characterName = "Coco", textKey = "The theme park is closed. Let's bring the visitors back!", type = (EnumCharacter)1, pos = 1 },
            }, -1);
            // The roller coaster costs more coins than the starting purse: it waits for coins won in levels.
            themePark.listDecorationSlots[5].price = 1000;
            Resources.Register(Path(1, 2), themePark);
        }

        public static string Path(int no, int sub) => $"EpisodeData/EpisodeData{no:D3}-{sub}";

        // Slots in list order: slotID = code*100 + index+1. The first slot to open (first) gets priority 0
        // and the top layer; the rest open three at a time in list order.
        static EpisodeData Episode(int no, int sub, string[] names, SpriteAtlas slotAtlas, CutsceneScript[] prologue, int first)
        {
            int code = GlobalFunctions.GetEpisodeCode(no, sub);
            var episodeAtlas = new SpriteAtlas();
            EpisodeData data = ScriptableObject.CreateInstance<EpisodeData>();
            data.name = $"EpisodeData{no:D3}-{sub}";
            data.episodeNo = no;
            data.episodeSubNo = sub;
            data.spriteMainBG = Sprite.Create($"Img_episode_{no}-{sub}_bg");
            data.blutprintImg = Sprite.Create($"Img_episode_{no}-{sub}_blueprint");
            data.cutscenePrologue = Cutscene((5000 + no) * 100 + 1, prologue);
            data.cutsceneEpilogue = Cutscene((5000 + no) * 100 + 2, new[]
            {
                new CutsceneScript { characterName = "Coco", textKey = "It looks wonderful! Thank you!", type = (EnumCharacter)1, pos = 1 },
            });
            data.listDecorationSlots = new List<DecorationItemSlot>();
            for (int i = 0; i < names.Length; i++)
            {
                DecorationItemSlot slot = ScriptableObject.CreateInstance<DecorationItemSlot>();
                slot.name = names[i];
                slot.slotID = code * 100 + i + 1;
                slot.itemName = names[i];
                slot.slotCategory = 0;
                slot.slotType = 0;
                slot.iconPos = new Vector3(-320f + 320f * (i % 3), 650f - 240f * (i / 3), 0f);
                slot.price = 10 + 5 * (i % 4);
                slot.layerPriority = i == first ? 100 : i;
                slot.priority_1 = i == first ? 0 : i + 1;
                slot.priority_2 = 0;
                slot.itemList = new List<DecorationItemDetail>();
                for (int k = 0; k < 3; k++)
                    slot.itemList.Add(new DecorationItemDetail
                    {
                        itemID = GlobalFunctions.GetSlotItemCode(no, sub, i, k),
                        spriteName = $"{names[i]} {k + 1}",
                    });
                slot.cutscene = Cutscene((5000 + no) * 100 + 10 + i, new[]
                {
                    new CutsceneScript { characterName = "Coco", textKey = $"The {names[i].ToLowerInvariant()} is ready!", type = (EnumCharacter)1, pos = 1 },
                });
                slot.slotAtlas = slotAtlas;
                slot.episodeAtlas = episodeAtlas;
                data.listDecorationSlots.Add(slot);
            }
            return data;
        }

        // The id's digits name the episode for the analytics event: (id / 100) % 5000.
        static CutsceneDataContainer Cutscene(int id, CutsceneScript[] lines)
        {
            CutsceneDataContainer c = ScriptableObject.CreateInstance<CutsceneDataContainer>();
            c.cutsceneID = id;
            c.cutsceneScripts = lines;
            c.isAbleToSkip = true;
            return c;
        }
    }
}
