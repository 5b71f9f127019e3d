using GartaLin.Classes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "puzzle_&lt;n&gt;": the jigsaw of puzzle n. Its ten pieces are the parts found on the levels ("n_j", as
    /// PuzzlePartEntity.GetPartId names them), in a row under the picture; each has a slot where each of its
    /// neighbours in the picture (5 x 2 pieces, 2 units apart) joins it. Behind them the full picture, over
    /// them the header and Back.
    /// </summary>
    public static class PuzzleScene
    {
        public const int Count = 5;

        public static string Name(int n)
        {
            return "puzzle_" + n;
        }

        /// <summary>Where piece j lies in the finished picture.</summary>
        public static Vector3 Place(int j)
        {
            return new Vector3(4 + j % 5 * 2, 6 - j / 5 * 2, 0);
        }

        /// <summary>Where piece j lies at the start.</summary>
        public static Vector3 Tray(int j)
        {
            return new Vector3(1.5f + j * 3.5f, 1, 0);
        }

        public static System.Action Build(int n)
        {
            return () =>
            {
                Player.Build.Camera();
                Player.Build.Object<uFrame.Kernel.Scene>("puzzle-scene");
                var picture = Player.Build.Object("picture", null, 8, 5);
                picture.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("puzzle/" + n);
                picture.AddComponent<JigsawFullImage>();

                var pieces = new JigsawPart[10];
                var parent = Player.Build.Object("pieces").transform;
                for (int j = 0; j < pieces.Length; j++)
                {
                    var piece = Player.Build.Object(n + "_" + j, parent, Tray(j).x, Tray(j).y);
                    piece.AddComponent<BoxCollider2D>();
                    piece.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("puzzle/" + n + "_" + j);
                    pieces[j] = piece.AddComponent<JigsawPart>();
                    pieces[j].defaultPosition = Place(j);
                }
                for (int j = 0; j < pieces.Length; j++)
                {
                    foreach (int k in new[] { j - 1, j + 1, j - 5, j + 5 })
                    {
                        if (k < 0 || k >= pieces.Length || k / 5 != j / 5 && k % 5 != j % 5) continue;
                        var slot = Player.Build.Object<JigsawPartSlot>("slot-" + k, pieces[j].transform);
                        slot.transform.localPosition = Place(k) - Place(j);
                        slot.slotObject = pieces[k];
                    }
                }

                var canvas = Player.Build.Ui("puzzle-ui", null, 1280, 800).AddComponent<UIPuzzleCanvas>();
                canvas.textMesh = Player.Build.Object<TextMesh>("header", canvas.transform);
                Player.Build.Button(canvas.transform, "back", "ui.puzzle.back", canvas.Back);
            };
        }
    }
}
