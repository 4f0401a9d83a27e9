/*
 * Grows a track one room at a time. In Update each room instantiates one successor prefab at its
 * SnapPoint and sets the successor's PreviousRoom to itself, and SpawnCount gives each room its
 * place in the chain. A shared PreCalculate sets the rules: MaxRooms ends the chain with a fixed
 * straight and a finish room, RngChance picks straight or turn lists, and GenerateFromSeed replays
 * prefab IDs from SeedArray instead.
 */
using UnityEngine;
using UnityEditor;
using ModTool.Interface;

public class RoomBehavior : ModBehaviour
{
    public GameObject SnapPoint;
    /// <summary>
    /// PieceType can change at run time, taking on the previous room's turn direction, and it bars
    /// repeated turns. StaticPieceType is only read, to choose the hill or flat lists and to exempt
    /// hill pieces from the forced straight.
    /// </summary>
    public TypeList PieceType;
    public TypeList StaticPieceType;

    /// <summary>
    /// AllStraightRooms, AllHillRoads and AllFinishRooms are indexed through Random.Range without a
    /// length check, so each must be non-empty when its branch runs.
    /// </summary>
    public Object[] AllStraightRooms;
    public Object[] AllLeftTurns;
    public Object[] AllRightTurns;
    public Object[] AllCrossSections;
    public Object[] AllFinishRooms;
    public Object[] AllStartingRooms;
    public Object[] AllHillRoads;
    public Object[] AllHillLeftTurns;
    public Object[] AllHillRightTurns;

    public LevelTypeList EnvType;
    public StreetWidthType Streetwidth;
    

    public GameObject SpawnedRoom;
    public GameObject PreviousRoom;
    public GameObject NewParent;

    public PreCalculate RoomOption;

    /// <summary>
    /// Seed replay and the last two chain counts clear CanSpawnRoom. NewSpawnedRoom records that a
    /// successor exists, so no later frame adds a second one.
    /// </summary>
    public bool CanSpawnRoom = true;
    public bool EnteredRoom = false;
    /// <summary>
    /// Set when a turn branch is barred and the previous room turned that way. Only a successful
    /// spawn clears it, and while it is false the flat branch marks EnteredRoom.
    /// </summary>
    private bool TryToSpawnAgain;
    public bool NewSpawnedRoom = false;

    public bool FindNewParent = true;

    private int RandomRoomNumber;

    private int SpawnCount = 0;

    public enum TypeList
    {
        StraightPiece,
        TurnLeftPiece,
        TurnRightPiece,
        SloppedPiece
    }
    public enum LevelTypeList
    {
        City,
        Town,
        Drainage,
        Beach
    }
    public enum StreetWidthType
    {
        ToNarrow,
        Narrow,
        ToMedium,
        Medium,
        Wide,
        WideToNarrow,
        Highway
    }


    void Start()
    {
        // transform.Find with a plain name searches direct children, so each room prefab needs a
        // child called SnapPoint. Successors are placed at its position and rotation.
        SnapPoint = this.transform.Find("SnapPoint").gameObject;
        if(PreviousRoom != null)
        {
            // Start runs after the Update that instantiated this room, and the spawner has set
            // PreviousRoom by then, so the count is the spawner's plus one. A first room gets 1
            // and its successor gets 2.
            SpawnCount = PreviousRoom.GetComponent<RoomBehavior>().SpawnCount;
        }
        SpawnCount++;
    }

    public GameObject[] AllPieces;
    int IndexRotation;

    private void Update()
    {
        if(RoomOption == null)
        {
            RoomOption = FindObjectOfType(typeof(PreCalculate)) as PreCalculate;
        }


        // After the loop AllPieces has one slot for each copied prefab, because the last pass uses
        // i = that total.
        for(int i = 0; i <= AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllFinishRooms.Length + AllHillRoads.Length + AllHillLeftTurns.Length + AllHillRightTurns.Length; i++)
        {
            AllPieces = new GameObject[i];
        }

        // The copy order (straights, left, right, hill, hill left, hill right, finish) fixes each
        // prefab's index in AllPieces; starting rooms are never copied.
        AllStraightRooms.CopyTo(AllPieces, 0);
        AllLeftTurns.CopyTo(AllPieces, AllStraightRooms.Length);
        AllRightTurns.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length);
        AllHillRoads.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length);
        AllHillLeftTurns.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllHillRoads.Length);
        AllHillRightTurns.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllHillRoads.Length + AllHillLeftTurns.Length);
        AllFinishRooms.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllHillRoads.Length + AllHillLeftTurns.Length + AllHillRightTurns.Length);

        // The increment and then Repeat over Length keep the index between 0 and Length - 1, so
        // seed replay scans a different prefab each frame.
        IndexRotation++;
        IndexRotation = (int)Mathf.Repeat(IndexRotation, AllPieces.Length);
        

        // Seed replay turns off random spawning and compares one AllPieces entry per frame with
        // the next seed ID. With 12 pieces, a present ID is matched within 12 frames, and the room
        // then places that prefab and disables itself. Every AllPieces entry needs an ObjectID
        // component.
        if (RoomOption.GenerateFromSeed)
        {
            CanSpawnRoom = false;

            if (RoomOption.CurrSeedArrayIndex < RoomOption.SeedArray.Count
                && AllPieces[IndexRotation].GetComponent<ObjectID>().GOID == RoomOption.SeedArray[RoomOption.CurrSeedArrayIndex]
                && RoomOption.SpawnedRoomIds.Count != RoomOption.SeedArray.Count)
            {
                RoomOption.CurrSeedArrayIndex++;
                SpawnedRoom = Instantiate(AllPieces[IndexRotation], SnapPoint.transform.position, SnapPoint.transform.rotation);
                this.GetComponent<RoomBehavior>().enabled = false;
            }
        }


        // A room after a right turn takes TurnRightPiece as its PieceType unless it is a left
        // turn, and the mirror holds for left turns. Passed along a run of straights, this bars
        // the right-turn branches until a left turn appears.
        if (CanSpawnRoom)
        {
            if(PreviousRoom != null)
                {
                if(PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnRightPiece && this.GetComponent<RoomBehavior>().PieceType != TypeList.TurnLeftPiece)
                {
                    PieceType = TypeList.TurnRightPiece;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnLeftPiece && this.GetComponent<RoomBehavior>().PieceType != TypeList.TurnRightPiece)
                {
                    PieceType = TypeList.TurnLeftPiece;
                }
            }
        }
        
        
        

        NewParent = GameObject.Find("RoomParent");

        if (FindNewParent)
        {
            transform.parent = NewParent.transform;

            if (transform.parent.name == "RoomParent" && NewSpawnedRoom)
            {
                // Some branches spawn without disabling this component: flat straights, right
                // turns, the forced straight and the finish room. If FindNewParent is set, this
                // check disables the component on the next frame.
                this.gameObject.GetComponent<RoomBehavior>().enabled = false;
            }
        }
        
        
        // These self fallbacks give the first room a PreviousRoom, so the PreviousRoom lookups in
        // the turn branches compare against its own PieceType instead of reading null.
        if (PreviousRoom == null)
        {
            PreviousRoom = this.gameObject;
        }
        

        if(SpawnedRoom == null)
        {
            SpawnedRoom = this.gameObject;
        }

        // Next to last slot (count MaxRooms - 1): a fixed straight is forced, so AllStraightRooms
        // must hold at least 8 entries. Hill pieces skip this rule.
        if(SpawnCount > RoomOption.MaxRooms - 2 && SpawnCount <= RoomOption.MaxRooms - 1 && CanSpawnRoom && StaticPieceType != TypeList.SloppedPiece)
        {
            CanSpawnRoom = false;

            if (NewSpawnedRoom == false)
            {
                SpawnedRoom = (GameObject)Instantiate(AllStraightRooms[7], SnapPoint.transform.position, SnapPoint.transform.rotation);
                NewSpawnedRoom = true;
            }
            SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;
        }

        // With MaxRooms 10, room 9 places the forced straight, which gets count 10 and places a
        // finish room here. Both end checks clear CanSpawnRoom before the random branches run, so
        // those branches add no second room.
        if(SpawnCount > RoomOption.MaxRooms - 1 && CanSpawnRoom)
        {
            CanSpawnRoom = false;

            if (NewSpawnedRoom == false)
            {
                SpawnedRoom = (GameObject)Instantiate(AllFinishRooms[Random.Range(0, AllFinishRooms.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation);
                NewSpawnedRoom = true;
            }
        }

        if (StaticPieceType == TypeList.SloppedPiece)
        {
            // The value is 0 or 1, since the integer Random.Range excludes its upper bound: 0
            // picks a left turn and 1 a right. It is rerolled each frame, so a barred side gives
            // way to the other on a later frame.
            RandomRoomNumber = Random.Range(0, 2);

            if (CanSpawnRoom)
            {
                // RngChance 0 to 7 gives a hill straight and 7 to 10 a hill turn. At exactly 7 the
                // straight branch runs first and NewSpawnedRoom shuts out the turn, and a value
                // outside 0 to 10 spawns nothing.
                if (RoomOption.RngChance >= 0 && RoomOption.RngChance <= 7 && NewSpawnedRoom == false)
                {
                    SpawnedRoom = (GameObject)Instantiate(AllHillRoads[Random.Range(0, AllHillRoads.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation);
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;

                    this.gameObject.GetComponent<RoomBehavior>().enabled = false;
                }
                // Needs both AllLeftTurns and AllHillLeftTurns to be non-empty, and is barred
                // while this room's PieceType is TurnLeftPiece.
                if (RoomOption.RngChance >= 7 && RoomOption.RngChance <= 10 && RandomRoomNumber == 0 && !NewSpawnedRoom && PieceType != TypeList.TurnLeftPiece && AllLeftTurns.Length > 0 && AllHillLeftTurns.Length > 0)
                {
                    SpawnedRoom = (GameObject)Instantiate(AllHillLeftTurns[Random.Range(0, AllHillLeftTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation);
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;

                    this.gameObject.GetComponent<RoomBehavior>().enabled = false;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnLeftPiece)
                {
                    TryToSpawnAgain = true;
                }
                if (RoomOption.RngChance >= 7 && RoomOption.RngChance <= 10 && RandomRoomNumber == 1 && !NewSpawnedRoom && PieceType != TypeList.TurnRightPiece && AllRightTurns.Length > 0 && AllHillRightTurns.Length > 0)
                {
                    SpawnedRoom = (GameObject)Instantiate(AllHillRightTurns[Random.Range(0, AllHillRightTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation);
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnRightPiece)
                {
                    TryToSpawnAgain = true;
                }
            }
        }

        if(StaticPieceType != TypeList.SloppedPiece)
        {
            RandomRoomNumber = Random.Range(0, 2);

            if (CanSpawnRoom)
            {
                // The flat bands mirror the hill ones with the split at 6: RngChance 6 gives a
                // straight, and 8 gives a turn whose side the coin decides.
                if (RoomOption.RngChance >= 0 && RoomOption.RngChance <= 6 && NewSpawnedRoom == false)
                {
                    SpawnedRoom = (GameObject)Instantiate(AllStraightRooms[Random.Range(0, AllStraightRooms.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation);
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;
                }
                if (RoomOption.RngChance >= 6 && RoomOption.RngChance <= 10 && RandomRoomNumber == 0 && !NewSpawnedRoom && PieceType != TypeList.TurnLeftPiece && AllLeftTurns.Length > 0)
                {
                    SpawnedRoom = (GameObject)Instantiate(AllLeftTurns[Random.Range(0, AllLeftTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation);
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;

                    this.gameObject.GetComponent<RoomBehavior>().enabled = false;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnLeftPiece)
                {
                    TryToSpawnAgain = true;
                }
                if (RoomOption.RngChance >= 6 && RoomOption.RngChance <= 10 && RandomRoomNumber == 1 && !NewSpawnedRoom && PieceType != TypeList.TurnRightPiece && AllRightTurns.Length > 0)
                {
                    SpawnedRoom = (GameObject)Instantiate(AllRightTurns[Random.Range(0, AllRightTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation);
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnRightPiece)
                {
                    TryToSpawnAgain = true;
                }
            }
            if (TryToSpawnAgain == false)
            {
                EnteredRoom = true;
            }
        }
        if (SpawnedRoom == null)
        {
            SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = this.gameObject;
        }
    }


}
