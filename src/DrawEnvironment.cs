using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrawEnvironment : MonoBehaviour
{
    public List<WorldBlocks> Blocks = new List<WorldBlocks>();                  // holds grass prefab for all worlds

    public Transform Loop_Bot;                  // gameplay Character

    public List<WorldDecorators> Decorators = new List<WorldDecorators>(); // hold decorations prefab for all worlds
    public AudioClip[] BGMs;                                                // BackgroundMusics
    public LayerMask FallBlockLayer;
    public LayerMask PlayerLayer;

    public GameObject TurnBlockPopup;
    public GameObject SwitchBlockPopup;
    public GameObject RotateBlockPopup;
    public GameObject StaticBlockPopup;

    public GameObject TranslateHelperBox;
    public GameObject TranslateHelperLine;

    public GameObject TeleportHelperBox;
    public GameObject TeleportHelperLine;

    public Transform WallXBound;
    public Transform WallZBound;
    public Transform FitToTarget;
    public Transform Player;
    public Image PopupPlayer;

    [HideInInspector]
    public GameObject OnlyFallBlock;

    [HideInInspector]
    public int OrderOfLevel;        // Order of level ( length or widht which is greater )
    [HideInInspector]
    public int OrderX;              // length of level
    [HideInInspector]
    public int OrderZ;              // widht of level
    [HideInInspector]
    public int CurWorld = 0;             // current world

    [HideInInspector]
    public GameObject Menu;           // holds GameObject Menu as reference
    [HideInInspector]
    public GameObject Game;           // holds Gameplay GameObject as reference

    [HideInInspector]
    public string LevelCode;

    string[] ExtractedCode;
    char[] ExtractedAtt;
    [HideInInspector]
    public List<LevelData> LvlData = new List<LevelData>();

    [HideInInspector]
    public Vector3 LoopBotPos;
    [HideInInspector]
    public Vector3 LoopBotRot;

    [HideInInspector]
    public Transform DecorationsParent;
    [HideInInspector]
    public AudioSource BGMSource;        // holds AudioSource as reference to change BGM (background music)

    float FarthestDistance;
    Vector3 Star1Pos;
    Vector3 Star2Pos;
    Vector3 Star3Pos;

    private void Start()
    {
        DecorationsParent = new GameObject("Decorations").transform;
        BGMSource = GetComponent<AudioSource>();
    }

    public void RevertGenerated()
    {
        // Data, character and blocks are all reset so a following Generate starts from an empty
        // list. Generate appends to LvlData and does not clear it itself.
        LvlData.Clear();
        Loop_Bot.position = Vector3.zero;
        Loop_Bot.eulerAngles = Vector3.zero;

        Loop_Bot.gameObject.SetActive(false);
        BGMSource.Pause();

        // Destroy is deferred to the end of the frame, so iterating the children while destroying
        // them is fine.
        foreach (Transform Tran in transform)
        {
            Destroy(Tran.gameObject);
        }
    }

    public void RevertDecorations()
    {
        foreach (Transform GO in DecorationsParent)
        {
            Destroy(GO.gameObject);
        }
    }

    public void GenerateDecorations()
    {
        // Two decorations are placed per unit of OrderOfLevel. An OrderOfLevel of 0 places none.
        for (int i = 0; i < OrderOfLevel * 2; i++)
        {
            // 0 is a boulder, 1 a rock and 2 a grass. The matching array must be non-empty, or the
            // indexing below throws.
            int RandomPick = UnityEngine.Random.Range(0, 3);
            int RandomCount = 0;

            switch (RandomPick)
            {
                case (0):
                    RandomCount = UnityEngine.Random.Range(0, Decorators[CurWorld].Boulders.Length);
                    break;
                case (1):
                    RandomCount = UnityEngine.Random.Range(0, Decorators[CurWorld].Rocks.Length);
                    break;
                case (2):
                    RandomCount = UnityEngine.Random.Range(0, Decorators[CurWorld].Grasses.Length);
                    break;
            }

            Vector3 RandomPos = Vector3.zero;
            Vector3 RandomRot = Vector3.zero;

            for (int i2 = 0; i2 < 10; i2++)
            {
                // Positions span from 2 units before the grid to 1 past its far edge on each axis.
                RandomPos = new Vector3(UnityEngine.Random.Range(-2f, OrderX + 1f), 0f, UnityEngine.Random.Range(-2f, OrderZ + 1f));

                bool ContinueLoop = false;
                // Only ground-level blocks (y 0) are checked. A position is accepted only if every
                // such block is at least 1 unit away.
                for (int i3 = 1; i3 <= LvlData.Count; i3++)
                {
                    if (LvlData[i3 - 1].Pos.y == 0f)
                    {
                        if (Vector3.Distance(LvlData[i3 - 1].Pos, RandomPos) < 1f)
                        {
                            ContinueLoop = false;
                            break;
                        }
                        else
                        {
                            ContinueLoop = true;
                        }
                    }
                }

                // After 10 failed tries, the last position is used anyway, even if it lies on a
                // block. The same happens when there are no ground blocks.
                if (ContinueLoop)
                {
                    break;
                }
            }

            // just to summon the decorators
            GameObject GO2 = null;
            switch (RandomPick)
            {
                case (0):
                    GO2 = Decorators[CurWorld].Boulders[RandomCount];
                    RandomRot = GO2.transform.localEulerAngles;
                    RandomRot = new Vector3(RandomRot.x, UnityEngine.Random.Range(0f, 360f), RandomRot.z);
                    break;
                case (1):
                    GO2 = Decorators[CurWorld].Rocks[RandomCount];
                    RandomRot = GO2.transform.localEulerAngles;
                    RandomRot = new Vector3(RandomRot.x, UnityEngine.Random.Range(0f, 360f), RandomRot.z);
                    break;
                case (2):
                    GO2 = Decorators[CurWorld].Grasses[RandomCount];
                    RandomRot = GO2.transform.localEulerAngles;

                    int RandomTilt = UnityEngine.Random.Range(0, 2);

                    // the 2 conditions is to enable the grass to tilt on Y-axis in positive direction or negative direction
                    if (RandomTilt == 0)
                    {
                        // Grass is turned either 2 to 41 degrees or 185 to 219 degrees on Y, so it
                        // leans one of two ways.
                        RandomRot = new Vector3(RandomRot.x, UnityEngine.Random.Range(2f, 41f), RandomRot.z);
                    }
                    else
                    {
                        RandomRot = new Vector3(RandomRot.x, UnityEngine.Random.Range(185f, 219f), RandomRot.z);
                    }

                    break;
            }

            // The prefab's own height is kept, and only x and z are randomised.
            GameObject GO = Instantiate(GO2, new Vector3(RandomPos.x, GO2.transform.position.y, RandomPos.z), GO2.transform.rotation);
            GO.transform.localEulerAngles = RandomRot;
            GO.transform.parent = DecorationsParent;
        }
    }

    #region Editor's Gizmo
    [HideInInspector]
    public bool PositionGizmo;
    [HideInInspector]
    public Vector3 GizmoPos;

    private void OnDrawGizmos()
    {
        if (PositionGizmo)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawCube(GizmoPos, Vector3.one * 1.15f);
        }
    }
    #endregion

    /// <summary>
    /// This function is the main literal generation of level. It first reads the String of Code which holds all the characteristics of the 
    /// level and all the characteristics it has. The first word (string) would be the attributes of world which consist of the world, 
    /// rotation of character, and BGM. After that, the rest of the words (string) would be the attributes of the blocks which consists of 
    /// the position, type type, type type type, and the optional parameter for some of types of blocks.
    /// </summary>
    /// <param name="IfEditorMade"></param> used to sort things out on the LevelManager, follow most recent made whether from Editor or in-game
    public void Generate(bool IfEditorMade = false)
    {
        // engine for reading the string of Code
        ExtractedCode = LevelCode.Split(' ');
        // The first word holds the world attributes. Character 0 is the world number, read again
        // below through LevelCode[0]. Characters 1 to 3 are single digits of quarter turns on x, y
        // and z. An empty code or a first word shorter than four characters throws here.
        ExtractedAtt = ExtractedCode[0].ToCharArray();
        // Each digit is multiplied by 90, so "2" on an axis becomes 180 degrees.
        LoopBotRot = new Vector3(int.Parse(ExtractedAtt[1].ToString()),
                                  int.Parse(ExtractedAtt[2].ToString()),
                                  int.Parse(ExtractedAtt[3].ToString())) * 90;

        for (int i = 1; i < ExtractedCode.Length; i++)
        {
            LvlData.Add(new LevelData(ExtractedCode[i]));
        }

        // sets world properties
        CurWorld = int.Parse(LevelCode[0].ToString()) - 1;

        // The first block in the code is always the start platform. The character stands one unit
        // above it, with an extra 0.48 lift for its own pivot. A code with no block words has no
        // LvlData[0], so this throws.
        LoopBotPos = LvlData[0].Pos + Vector3.up;
        Loop_Bot.position = LoopBotPos + (Vector3.up * 0.48f);

        // The AI orientation is reset before the new euler angles are applied, so the saved
        // rotation is the one the AI starts from.
        Loop_Bot.GetComponent<CharacterMoveAI>().RestartOrientation();      // sets Loop-Bot's rotation needed for AI

        Loop_Bot.eulerAngles = LoopBotRot;
        Loop_Bot.gameObject.SetActive(true);

        OrderX = 0;
        OrderZ = 0;

        // background reveal depending on current world
        for (int i = 0; i < Blocks.Count; i++)
        {
            Color color = Blocks[i].Background.color;
            if (i == CurWorld)
            {
                Blocks[i].Background.color = new Color(color.r, color.g, color.b, 1f);
            }
            else
            {
                Blocks[i].Background.color = new Color(color.r, color.g, color.b, 0f);
            }
        }

        // level generation from reading the code
        for (int i = 0; i < LvlData.Count; i++)
        {
            // Empty entries still count toward LvlData indices, and index 0 is treated as the
            // start, but they spawn nothing and do not widen OrderX or OrderZ.
            if (LvlData[i].EmptyBlock) { continue; }

            GameObject GO;
            // TypeB 9 (step-up/down) and TypeB 5 to 8 (switches) use prefabs whose pivot sits at
            // the bottom, so they are lowered half a unit to line up with center-pivot blocks.
            if (LvlData[i].TypeB == 9)
            {
                GO = Instantiate(Blocks[CurWorld].BlockPivotStep, LvlData[i].Pos + Vector3.down * 0.5f, Blocks[CurWorld].BlockPivotStep.transform.rotation);
            }
            else if (LvlData[i].TypeB == 5 || LvlData[i].TypeB == 6 || LvlData[i].TypeB == 7 || LvlData[i].TypeB == 8)
            {
                GO = Instantiate(Blocks[CurWorld].BlockPivotDown, LvlData[i].Pos + Vector3.down * 0.5f, Blocks[CurWorld].BlockPivotDown.transform.rotation);
            }
            else
            {
                GO = Instantiate(Blocks[CurWorld].BlockPivotCenter, LvlData[i].Pos, Blocks[CurWorld].BlockPivotCenter.transform.rotation);
            }
            // Every block is parented here, so RevertGenerated can clear the level just by
            // destroying this object's children.
            GO.transform.parent = transform;                 // sets the parent of all blocks to holder for easing the revert when this stage becomes inactive
            var PLM = GO.GetComponent<PlatLookManager>();          // Block Semantics for visual representation

            // determines the order of level (length)
            var Distance = Vector3.Distance(LvlData[i].Pos, LvlData[0].Pos);
            // OrderX and OrderZ track the largest grid coordinate, truncated to an int. They start
            // at 0, so negative positions never lower them.
            if (OrderX < LvlData[i].Pos.x) { OrderX = (int)LvlData[i].Pos.x; }
            if (OrderZ < LvlData[i].Pos.z) { OrderZ = (int)LvlData[i].Pos.z; }

            // if we are on the first block, we still do not know our parameters for the order of the level
            if (i == 0)
            {
                PLM.Type1 = 10;                                                 // Platform: Start
                PLM.Instantiated();
                // OrderOfLevel follows the block farthest from the start, not the overall extent.
                // It takes whichever of that block's x or z is larger. A nearer block with a
                // bigger coordinate does not change it.
                FarthestDistance = Distance;                                    // fills up the first distance of the tile with highest distance

                Vector3 FarthestPos = LvlData[i].Pos;
                // When x equals z, the z branch is taken, which rounds to the same value.
                OrderOfLevel = (FarthestPos.x > FarthestPos.z) ? Mathf.RoundToInt(FarthestPos.x) : Mathf.RoundToInt(FarthestPos.z);
            }
            else
            {
                // determines orderOflevel, will be used for camera orthosize, by checking the farest point, once it sucess the comparison then it will compare between x and z for bigger value
                if (Distance > FarthestDistance)
                {
                    FarthestDistance = Distance;
                    var FarthestPos = LvlData[i].Pos;
                    OrderOfLevel = (FarthestPos.x > FarthestPos.z) ? Mathf.RoundToInt(FarthestPos.x) : Mathf.RoundToInt(FarthestPos.z);
                }

                // TypeA = the tile type
                if (LvlData[i].Starred)
                {
                    // this will check if the block is Starred [true or false]

                    StarredObject SO = GO.AddComponent<StarredObject>();
                    // Starred blocks skip the TypeA switch entirely. Switch and step TypeB
                    // behaviours are also left off them below.
                    PLM.IfStarred = true;                                           // for block semantics 
                    // The block is scaled only on x and y. This matches the fall-block case and
                    // relies on the prefab's own rotation to map those axes to the ground.
                    GO.transform.localScale = new Vector3(0.9f, 0.9f, 1f);          // to slightly sqeeze the Platform

                    // NameToLayer returns -1 if the "FallBlock" layer is not defined in the
                    // project.
                    GO.layer = LayerMask.NameToLayer("FallBlock");                     // to turn the Platform as a FallBlock
                    SO.FallBlockLayer = FallBlockLayer;

                    PLM.Instantiated();
                }
                else
                {
                    switch (LvlData[i].TypeA)
                    {
                        case (2):                                   // non-walkable: wall
                            {
                                PLM.Type1 = 1;

                                GO.layer = LayerMask.NameToLayer("NonWalkableBlock");

                                break;
                            }
                        case (3):                                   // wide-end = blue-red arrow
                            {
                                PLM.Type1 = 3;

                                Platform PTB = GO.AddComponent<Platform>();
                                PTB.SetPlatformTyp(0);

                                break;
                            }
                        case (4):                                   // long-end = blue-red arrow
                            {
                                PLM.Type1 = 4;

                                Platform PTB = GO.AddComponent<Platform>();
                                PTB.SetPlatformTyp(1);

                                break;
                            }
                        case (5):                                   // wide-long-end-or = blue-red arrow
                            {
                                PLM.Type1 = 5;

                                Platform PTB = GO.AddComponent<Platform>();
                                PTB.SetPlatformTyp(2);

                                break;
                            }
                        case (6):                                   // wide-long-end-und = blue-red arrow
                            {
                                PLM.Type1 = 6;

                                Platform PTB = GO.AddComponent<Platform>();
                                PTB.SetPlatformTyp(3);

                                break;
                            }
                        case (7):                                   // rotator = rotature
                            {
                                PLM.Type1 = 8;

                                var RP = GO.AddComponent<RotatePlatform>();
                                RP.Popup = RotateBlockPopup;
                                RP.Player = Player;

                                // A rotator gets four neighbour blocks as its children, so they
                                // turn together with it when it rotates.
                                GameObject GO2 = Instantiate(Blocks[CurWorld].BlockPivotCenter, LvlData[i].Pos + Vector3.forward, Blocks[CurWorld].BlockPivotCenter.transform.rotation);
                                GameObject GO3 = Instantiate(Blocks[CurWorld].BlockPivotCenter, LvlData[i].Pos + Vector3.back, Blocks[CurWorld].BlockPivotCenter.transform.rotation);
                                GameObject GO4 = Instantiate(Blocks[CurWorld].BlockPivotCenter, LvlData[i].Pos + Vector3.left, Blocks[CurWorld].BlockPivotCenter.transform.rotation);
                                GameObject GO5 = Instantiate(Blocks[CurWorld].BlockPivotCenter, LvlData[i].Pos + Vector3.right, Blocks[CurWorld].BlockPivotCenter.transform.rotation);
                                GO2.transform.parent = GO.transform;
                                GO3.transform.parent = GO.transform;
                                GO4.transform.parent = GO.transform;
                                GO5.transform.parent = GO.transform;

                                break;
                            }
                        case (8):                                   // x-axis safe point
                            {
                                PLM.Type1 = 2;
                                break;
                            }
                        case (9):                                   // fall-block = will fall
                            {
                                // Only the last fall block found in the code is kept here. Earlier
                                // ones are overwritten.
                                OnlyFallBlock = GO;

                                PLM.Type1 = 7;
                                GO.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                                var FB = GO.AddComponent<FallBlock>();
                                GO.layer = LayerMask.NameToLayer("FallBlock");
                                FB.FallBlockLayer = FallBlockLayer;

                                PLM.Instantiated();
                                // This continue skips the TypeB switch and the final Instantiated
                                // call, so a fall block never gets a TypeB behaviour. Instantiated
                                // has already been called above.
                                continue;
                            }
                        case (10):                                   // CW-Arrow
                            {
                                // The CW arrow becomes a turn block only when it is raised above y
                                // 0. At ground level, it falls through with no Type1 set and goes
                                // on to TypeB.
                                if (LvlData[i].Pos.y > 0)
                                {
                                    PLM.Type1 = 9;
                                    var TB = GO.AddComponent<TurnBlock>();
                                    TB.Popup = TurnBlockPopup;
                                    TB.Player = Player;
                                    TB.PopupSprite = Blocks[CurWorld].PopupNormal;

                                    PLM.Instantiated();
                                    // As with the fall block, a raised turn block skips any TypeB
                                    // behaviour.
                                    continue;
                                }
                                break;
                            }
                    }
                }

                // TypeB = the action the tile can do
                switch (LvlData[i].TypeB)
                {
                    case (1):                                       // Up-Button: needs to be triggered by stepping on
                        {
                            PLM.Type2 = 1;
                            PlatformMark PM = GO.AddComponent<PlatformMark>();
                            // Note that mark 2 is the Up-Button and mark 1 the Teleporter, so the
                            // mark number is not the TypeB number.
                            PM.SetMark(2);                          // marks O as the "Up-Button" type in the PlatformMark component

                            break;
                        }
                    case (2):                                       // Teleporter: will teleport to specified location
                        {
                            PLM.Type2 = 2;
                            PlatformMark PM = GO.AddComponent<PlatformMark>();
                            PM.SetMark(1);                          // marks X as the "Teleporter" type in the PlatformMark component
                            // The teleport target comes from the block's optional parameter in the
                            // code.
                            PM.TeleportPosition = LvlData[i].TypeBPos;
                            PM.HelperBox = TeleportHelperBox;
                            PM.HelperLine = TeleportHelperLine;

                            break;
                        }
                    case (3):                                       // Translator: will translate the platform to specified coords by its own axis
                        {
                            PLM.Type2 = 3;
                            TranslateBlock TB = GO.AddComponent<TranslateBlock>();
                            TB.TranslateValue = LvlData[i].TypeBPos;
                            TB.HelperBox = TranslateHelperBox;
                            TB.HelperLine = TranslateHelperLine;
                            TB.AfterMove = LvlData[i].TypeBAfterMove;
                            break;
                        }
                    case (5):                                   // arrow down: to trigger the platform again: Orientation Length (OL)
                        {
                            if (!LvlData[i].Starred)    // adds this component if not a sideQuest (Starred)
                            {
                                PLM.Type2 = 5;
                                Switch Sw = GO.AddComponent<Switch>();
                                Sw.SetSwitchTyp(0);
                                if (LvlData[i].TypeBIfButton)           // is a Switch_Button
                                {
                                    Sw.IfButton = true;
                                    Sw.FallBlockLayer = FallBlockLayer;
                                }
                                else
                                {
                                    Sw.Popup = SwitchBlockPopup;
                                    Sw.PopupSprite = Blocks[CurWorld].PopupNormal;
                                }

                                // These switch blocks use the bottom-pivot prefab, so the collider
                                // is moved up by half its 0.908 depth to still cover the block.
                                // This assumes the prefab has a BoxCollider.
                                BoxCollider BC = GO.GetComponent<BoxCollider>();
                                BC.center = new Vector3(0f, 0f, 0.454f);
                                BC.size = new Vector3(1f, 1f, 0.908f);

                                break;
                            }
                            else { break; }

                        }
                    case (6):                                   // arrow down: to trigger the platform again: Orientation Width (OW)
                        {
                            if (!LvlData[i].Starred)    // adds this component if not a sideQuest (Starred)
                            {
                                PLM.Type2 = 6;
                                Switch Sw = GO.AddComponent<Switch>();
                                Sw.SetSwitchTyp(1);
                                if (LvlData[i].TypeBIfButton)           // is a Switch_Button
                                {
                                    Sw.IfButton = true;
                                    Sw.FallBlockLayer = FallBlockLayer;
                                }
                                else
                                {
                                    Sw.Popup = SwitchBlockPopup;
                                    Sw.PopupSprite = Blocks[CurWorld].PopupNormal;
                                }

                                BoxCollider BC = GO.GetComponent<BoxCollider>();
                                BC.center = new Vector3(0f, 0f, 0.454f);
                                BC.size = new Vector3(1f, 1f, 0.908f);

                                break;
                            }
                            else { break; }

                        }
                    case (7):                                   // arrow down: to trigger the platform again: Orientation Countdown 4s (OC)
                        {
                            if (!LvlData[i].Starred)    // adds this component if not a sideQuest (Starred)
                            {
                                PLM.Type2 = 7;
                                Switch Sw = GO.AddComponent<Switch>();
                                Sw.SetSwitchTyp(2);
                                if (LvlData[i].TypeBIfButton)           // is a Switch_Button
                                {
                                    Sw.IfButton = true;
                                    Sw.FallBlockLayer = FallBlockLayer;
                                }
                                else
                                {
                                    Sw.Popup = SwitchBlockPopup;
                                    Sw.PopupSprite = Blocks[CurWorld].PopupNormal;
                                }

                                BoxCollider BC = GO.GetComponent<BoxCollider>();
                                BC.center = new Vector3(0f, 0f, 0.454f);
                                BC.size = new Vector3(1f, 1f, 0.908f);

                                break;
                            }
                            else { break; }

                        }
                    case (8):                                   //arrow down: to trigger the platform again: Orientation Rotatable (OR)
                        {
                            if (!LvlData[i].Starred)    // adds this component if not a sideQuest (Starred)
                            {
                                PLM.Type2 = 8;

                                Switch Sw = GO.AddComponent<Switch>();
                                Sw.SetSwitchTyp(3);
                                if (LvlData[i].TypeBIfButton)           // is a Switch_Button
                                {
                                    Sw.IfButton = true;
                                    Sw.FallBlockLayer = FallBlockLayer;
                                }
                                else
                                {
                                    Sw.Popup = SwitchBlockPopup;
                                    Sw.PopupSprite = Blocks[CurWorld].PopupNormal;
                                }

                                BoxCollider BC = GO.GetComponent<BoxCollider>();
                                BC.center = new Vector3(0f, 0f, 0.454f);
                                BC.size = new Vector3(1f, 1f, 0.908f);

                                break;
                            }
                            else { break; }
                        }
                    case (9):                                   // step-up, step-down
                        {
                            if (!LvlData[i].Starred)   // adds this component if not a sideQuest (Starred)
                            {
                                PLM.Type2 = 9;

                                StepUpDownBlock SUD = GO.AddComponent<StepUpDownBlock>();

                                SUD.Units = LvlData[i].TypeBUnits;
                                SUD.PlayerLayer = PlayerLayer;
                                SUD.InitUnits = LvlData[i].TypeBInitUnits;

                                // InstanceStart runs after Units, PlayerLayer and InitUnits are
                                // set, because it reads them.
                                SUD.InstanceStart();

                                break;
                            }
                            else { break; }
                        }
                    case (10):                                  // static-block (S)
                        {
                            // The static block uses Type2 4, not its TypeB number 10.
                            PLM.Type2 = 4;

                            StaticBlock SB = GO.AddComponent<StaticBlock>();
                            SB.Popup = StaticBlockPopup;
                            SB.PopupSprite = Blocks[CurWorld].PopupStatic;

                            break;
                        }
                }

                // Instantiated runs after both Type1 and Type2 are set, so the visuals reflect
                // both.
                PLM.Instantiated();
            }
        }

        // changes the detail on PopupPlayer
        PopupPlayer.sprite = Blocks[CurWorld].Popup;

        // Confiners Bound
        WallXBound.position = new Vector3(OrderX + 1, 4f, 4.5f);
        // Each wall sits one unit past the farthest block on its own axis. The other coordinate
        // stays fixed at 4.5.
        WallZBound.position = new Vector3(4.5f, 4f, OrderZ + 1);

        // The ortho size grows with the level's larger extent and is held between 5 and 10. For
        // example, OrderOfLevel 4 gives 5.6, and 8 gives 11.2, which is clamped to 10.
        Camera.main.GetComponent<LevelManager>().FitOrthoSize = Mathf.Clamp((OrderOfLevel * 1.4f), 5, 10);

        //sets Transform of FitToParent camera
        if (!IfEditorMade)
        {
            // Music and camera framing are set only for in-game generation, not when the level
            // comes from the editor.
            BGMSource.clip = BGMs[CurWorld];
            // Play starts before volume is set to 0. The DOTween fade then raises it to full over
            // 3 seconds.
            BGMSource.Play();
            BGMSource.volume = 0f;
            BGMSource.DOFade(1, 3f);

            // OrderOfLevel is an int, so (OrderOfLevel + 1) / 2 is integer division before the
            // float conversion. For example, OrderOfLevel 6 gives 3, not 3.5.
            float HalfOrder = (OrderOfLevel + 1) / 2;
            FitToTarget.parent.position = Vector3.zero;
            FitToTarget.localPosition = new Vector3(HalfOrder, -OrderOfLevel - 1, HalfOrder);
            // OrderOfLevel / 4 is also integer division, so Mathf.Floor changes nothing here. For
            // example, OrderOfLevel 6 gives 1 + 2 = 3, so the pan clamp is (3, 3).
            FitToTarget.parent.GetComponent<CameraPan>().ClampBound = Vector2.one * (Mathf.Floor(OrderOfLevel / 4) + 2);
        }
    }

    // World Behaviours
    #region World Behaviours
    [Serializable]
    public class WorldDecorators
    {
        public GameObject[] Boulders;
        public GameObject[] Rocks;
        public GameObject[] Grasses;
    }

    [Serializable]
    public class WorldBlocks
    {
        public GameObject BlockPivotCenter;             // center
        public GameObject BlockPivotDown;               // turned off on step-up, step-down
        public GameObject BlockPivotStep;               // turned off on bulk but step-up, and step-down
        public Image Background;
        public Sprite Popup;
        public Sprite PopupNormal;
        public Sprite PopupStatic;
    }
    #endregion
}
