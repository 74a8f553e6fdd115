/*
 * Tests game logic piece by piece: record events round-tripped through a buffer, fixed-point
 * colliders, a match-three graph and block boards, tile maps read from XML held in a test
 * environment, and a running air battle room. Shared helpers feed the larger tests. AddMap writes
 * a base64 tile layer and its tileset into the environment's text table, and Bucket wraps events
 * as server input that ends at a tail tick. StartAirBattleRoom loads configs, builds one Record
 * board per player and starts the game. Room tests advance time by calling UpdateGameScene in a
 * loop, then read the local board's tick, gold, bomb and coupon.
 */
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using IntMath;
using JALNEDOR;
using Xunit;
using VectorI2 = UnityEngine.Vector2Int;

namespace AirBattle.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests, which all set up
    /// and read LogicSingleton instances, never touch them at the same time.
    /// </summary>
    [Collection("ElnoLogic")]
    public class ElnoBoardTests
    {
        /// <summary>
        /// Builds a point on the z = 0 plane from decimal strings, each turned into a dfloat by its
        /// string conversion.
        /// </summary>
        static DVector3 V(string x, string y) { return new DVector3((dfloat)x, (dfloat)y, dfloat.zero); }

        [Fact]
        public void RecordEventKeepsItsFieldsThroughTheBox()
        {
            var buf = new DynamicBuffer(64, 4096);
            // Two events go in and come back out in the same order: the first load yields the boom
            // result, the second the tick-bucket tail.
            RecordEvent.SaveToBuf(buf, new RecordEventBoomResult(7, 19, 1, 99, 2, 500, 3));
            RecordEvent.SaveToBuf(buf, new RecordEventTickBucketTail(8, 24, 1));

            // The as cast gives null if the first record comes back as another event type, which
            // the next assertion catches.
            var back = RecordEvent.LoadFromBuf(buf) as RecordEventBoomResult;
            Assert.NotNull(back);
            // Pairs each constructor argument with a field in order, so 7 is mNum, 19 is Tick and
            // 3 is GetCoupon.
            Assert.Equal(new long[] { 7, 19, 1, 99, 2, 500, 3 },
                new long[] { back.mNum, back.Tick, back.mBoardIndex, back.AffairId, back.UseBombCount, back.GetGold, back.GetCoupon });
            var tail = RecordEvent.LoadFromBuf(buf);
            Assert.IsType<RecordEventTickBucketTail>(tail);
            Assert.Equal(24, tail.Tick);
        }

        [Fact]
        public void BulletMeetsTheUnitColliderWhereTheyOverlap()
        {
            // Radius one, moved to (0, 5), so the circle's lowest point is at y = 4.
            var unit = new sCircleCollider(DVector3.zero, dfloat.one);
            unit.SetPosition(V("0", "5"));
            // the bullet flies up from the origin in steps of 0.4
            int hit_step = -1;
            // The loop ends at the first step that hits, because hit_step then stops being
            // negative.
            for (int i = 0; i < 20 && hit_step < 0; i++)
            {
                var bullet = new sBoxCollider(DVector3.zero, new DVector2((dfloat)"0.2", (dfloat)"0.4"));
                // Formats i × 0.4 with one decimal in the invariant culture, so the string uses a
                // dot and drops double noise such as 1.2000000000000002; step 10 gives "4.0".
                bullet.SetPosition(V("0", (i * 0.4).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)));
                if (unit.Intersects(bullet.GetAABB())) hit_step = i;
            }
            // At step 9 the box top is 3.6 + 0.2 = 3.8, still below the circle, so 10 is the first
            // hit and the 0.4 height is the box's full extent.
            Assert.Equal(10, hit_step); // box top at 4.2 first reaches the circle's bottom at 4.0

            var box = new sBoxCollider(DVector3.zero, new DVector2((dfloat)4, (dfloat)"0.5"));
            // Turned by 90, the 4 by 0.5 box has its long side along y, so (0, 1.5) is inside and
            // (1.5, 0) is not.
            box.SetRotation((dfloat)90);
            Assert.True(box.Contains(V("0", "1.5")));
            Assert.False(box.Contains(V("1.5", "0")));

            // The diagonals of the square from (0, 0) to (2, 2) cross at (1, 1); the second pair
            // are parallel and never meet.
            Assert.True(UtilCollision.SegmentIntersection2(V("0", "0"), V("2", "2"), V("0", "2"), V("2", "0")));
            Assert.False(UtilCollision.SegmentIntersection2(V("0", "0"), V("2", "2"), V("3", "0"), V("5", "2")));
        }

        [Fact]
        public void MatchThreeKeepsTheLineOfThreeAndAPieceDropsOntoTheBoard()
        {
            var graph = new XXLGraph(1);
            // A T shape: three cells along x plus (1, 1) sticking up from the middle one.
            graph.gridList.AddRange(new[] { new VectorI2(0, 0), new VectorI2(1, 0), new VectorI2(2, 0), new VectorI2(1, 1) });
            graph.RemoveBranch();
            // RemoveBranch drops the side cell and keeps the row in its original order.
            Assert.Equal(new[] { new VectorI2(0, 0), new VectorI2(1, 0), new VectorI2(2, 0) }, graph.gridList.ToArray());
            Assert.True(graph.CheckFeatureMask(XXLGraph.MASK_LINE_X));
            Assert.False(graph.CheckFeatureMask(XXLGraph.MASK_LINE_Y));

            var pair = new XXLGraph(2);
            pair.gridList.AddRange(new[] { new VectorI2(0, 0), new VectorI2(0, 1) });
            pair.RemoveBranch();
            // Two cells in a column are too few for a line, so the list is emptied rather than
            // kept.
            Assert.Empty(pair.gridList);

            var board = new BlockBoard();
            board.Init_GameBoard(new VectorI2(6, 10));
            board.SetUnit(2, 0, 1);
            var piece = new BlockBoard();
            piece.Init_GameBoard(new VectorI2(1, 1));
            piece.SetUnit(0, 0, 1);
            piece.SetPos(new VectorI2(2, 8));
            // Column 2 is filled at row 0, so the one-cell piece dropped from row 8 rests on top
            // of it at row 1.
            Assert.Equal(new VectorI2(2, 1), BlockBoard.GetLandPosOfModel(board, piece, BlockBoard.INVALID_MODEL_POS));
            piece.SetPos(new VectorI2(4, 8));
            // Column 4 is empty, so the piece falls all the way to row 0.
            Assert.Equal(new VectorI2(4, 0), BlockBoard.GetLandPosOfModel(board, piece, BlockBoard.INVALID_MODEL_POS));

            // With a local offset a cell is read and written where the offset puts it, and a
            // place beside the grid holds nothing rather than the next row's cell.
            var shifted = new BlockBoard();
            shifted.Init_GameBoard(new VectorI2(3, 2));
            shifted.SetLocalOffset(new VectorI2(1, 0));
            // Offset 1 moves the three columns to x 1..3, so x 3 is the last column and the write
            // succeeds.
            Assert.True(shifted.SetUnit(3, 0, 5));
            Assert.Equal(5u, shifted.GetUnit(3, 0));
            Assert.Equal(0u, shifted.GetUnit(0, 1));
            Assert.False(shifted.SetUnit(0, 1, 7));
            // A plain row-major index for (0, 1) would be (0 - 1) + 1 × 3 = 2, the slot holding
            // (3, 0), so this checks that the refused write left that cell alone.
            Assert.Equal(5u, shifted.GetUnit(3, 0));
        }

        // A square map of w x h cells, each cell's gid from rows (top row first); one tileset.
        internal static void AddMap(ElnoTestEnv env, string name, int w, int h, Func<int, int, int> gid_at_top_row)
        {
            // Four bytes per gid, rows top first and x inner, giving w × h × 4 bytes: 100 for a 5
            // by 5 map.
            var bytes = new List<byte>();
            for (int row = 0; row < h; row++)
                for (int x = 0; x < w; x++)
                    bytes.AddRange(BitConverter.GetBytes(gid_at_top_row(x, row)));
            // The map text is stored under the bare name; its layer has the map's size and base64
            // data with no compression attribute, and its tileset is referenced as Scene.tsx with
            // gids starting at 1.
            env.Texts[name] = "<map orientation='orthogonal' width='" + w + "' height='" + h + "' tilewidth='32' tileheight='32'>"
                + "<tileset firstgid='1' source='Scene.tsx'/><layer name='Ground' width='" + w + "' height='" + h + "'>"
                + "<data encoding='base64'>" + Convert.ToBase64String(bytes.ToArray()) + "</data></layer></map>";
            // Stored under "Scene" without the .tsx ending; the 64 by 32 image in 32-pixel tiles
            // holds two tiles, and each call rewrites this entry with the same text.
            env.Texts["Scene"] = "<tileset name='Scene' tilewidth='32' tileheight='32' columns='2'><image source='s.png' width='64' height='32'/></tileset>";
        }

        [Fact]
        public void WalkTestStopsBeforeTheBlockOnASmallTileMap()
        {
            var env = new ElnoTestEnv();
            // 5 x 5, cells hold ETile values: a Block in the middle, Tile elsewhere
            AddMap(env, "Small", 5, 5, (x, row) => x == 2 && row == 2 ? (int)ETile.Block : (int)ETile.Tile);
            var map = new TileMapMgr(env, "Map/", CmpSceneBase.ModifyFlagOnChangeTileImp).GetMap(1, dfloat.one, "Small", false);
            Assert.Equal(new VectorI2(5, 5), map.sizeByGrid);
            // The ETile.Block value written at column 2, row 2 becomes the forbid_walk flag on
            // that cell.
            Assert.True(map.HasFlag(2, 2, TileFlagMask.forbid_walk));

            // the map is centred on the origin: cell (2, 2) spans -0.5 .. 0.5
            var block = DVector2.zero;
            // Walking along y = 0 from x -2 to 2 runs into the blocked cell, so the test fails and
            // block receives a stopping point.
            Assert.False(TileNavigator.DirectWalkTest(map, new DVector2((dfloat)"-2", dfloat.zero), new DVector2((dfloat)"2", dfloat.zero), ref block, dfloat.zero, false));
            // The stopping point lies in the walkable cell just left of the block, which spans
            // -1.5 .. -0.5.
            Assert.True(block.x < (dfloat)"-0.5" && block.x > (dfloat)"-1.5");

            // At y = -2 the path runs two cells below the block; a 0.3 radius reaches only to
            // -1.7, short of the block's lower edge at -0.5.
            Assert.True(TileNavigator.DirectWalkTest(map, new DVector2((dfloat)"-2", (dfloat)"-2"), new DVector2((dfloat)"2", (dfloat)"-2"), ref block, (dfloat)"0.3", true));
            // a wide disc along the row next to the block touches it
            Assert.False(TileNavigator.DirectWalkTest(map, new DVector2((dfloat)"-2", (dfloat)"-0.9"), new DVector2((dfloat)"2", (dfloat)"-0.9"), ref block, (dfloat)"0.6", true));
            // leaving the map is blocked
            Assert.False(TileNavigator.DirectWalkTest(map, DVector2.zero + new DVector2((dfloat)"-2", (dfloat)"-2"), new DVector2((dfloat)"-4", (dfloat)"-2"), ref block, dfloat.zero, false));
        }

        [Fact]
        public void AMapLayerWithPropertiesBeforeItsDataLoads()
        {
            var env = new ElnoTestEnv();
            AddMap(env, "Props", 5, 5, (x, row) => x == 2 && row == 2 ? (int)ETile.Block : (int)ETile.Tile);
            // Puts a properties element between the layer tag and its data, so the loader has to
            // pass over it to reach the tiles.
            env.Texts["Props"] = env.Texts["Props"].Replace("<data ", "<properties><property name='kind' value='ground'/></properties><data ");
            var map = new TileMapMgr(env, "Map/", CmpSceneBase.ModifyFlagOnChangeTileImp).GetMap(1, dfloat.one, "Props", false);
            Assert.True(map.HasFlag(2, 2, TileFlagMask.forbid_walk));
            // The neighbour stays walkable, so the flag comes from the tile data rather than being
            // set on every cell.
            Assert.False(map.HasFlag(1, 2, TileFlagMask.forbid_walk));
        }



        /// <summary>
        /// Hands every board a BlockGameBoardEventSenderDummy whatever its mode, so the room is
        /// built without a working event sender.
        /// </summary>
        class DummySenders : IBlockGameBoardEventSenderCreator
        {
            public BlockGameBoardEventSender Create(EGameBoardMode board_mode, CmpGameBoardAirBattle cmp_board) { return new BlockGameBoardEventSenderDummy(); }
        }

        /// <summary>
        /// Wraps the events as one server-side TickBucketInput ending at tail_tick; 42 matches the
        /// Id in the first player's role row.
        /// </summary>
        static TickBucketInput Bucket(int tail_tick, params RecordEvent[] events)
        {
            var input = new TickBucketInput();
            input.Set(TickBucketInputType.Srv, false, 42, tail_tick, 0, new ListEx<RecordEvent>(events));
            return input;
        }

        // A started air battle room on a 10 x 16 map, one Record board for each player (gold 1000,
        // two warheads); board 0 is the local one.
        static CmpGameRoom StartAirBattleRoom(int player_count)
        {
            var env = new ElnoTestEnv();
            var factory = new ElnoTestFactory();
            ElnoTestEnv.InitCore(env, factory);
            // Named AirMap, the MapName that GlobalCfg is given just below.
            AddMap(env, "AirMap", 10, 16, (x, row) => (int)ETile.Tile);
            LogicSingleton<GlobalCfg>.Inst.LoadFromFile("<Config><MapName Value='AirMap'/><BulletStoreCount Value='2'/><BulletStoreCountMax Value='4'/><MaxUnitCountInScene Value='20'/></Config>");
            LevelCfg.ReadCfgFile("<Config><Level LevelId='1' PlayerPrefabList='p' BulletPrefabList='b'/></Config>", "/Config/Level");
            UnitCfg.ReadCfgFile("<Config><Unit UnitID='FighterOfPlayer' UnitType='Army' CampType='Player' MoveMode='2' HitRadius='0.5' MoveSpeed='3' StoreCount='1' CarpetSize='1,1' CollisionSize='1,1'/></Config>", "/Config/Unit");

            var players = new ListEx<DataVessel>();
            var modes = new ListEx<EGameBoardMode>();
            for (int i = 0; i < player_count; i++)
            {
                var player = new DataVessel();
                player.TableAdd("role", "Id:ull,Gold:ll,Coupon:ll,AccPoint:ll,Bomb:ll");
                // Role row for player i: Id 42 + i, gold 1000, coupon 0, AccPoint 0 and bomb 2,
                // the starting values the room tests check against.
                player.TableRowInsert("role", 0, (ulong)(42 + i), 1000L, 0L, 0L, 2L);
                players.Add(player);
                // Modes and players are parallel lists, one Record mode per player.
                modes.Add(EGameBoardMode.Record);
            }
            var room_param = new DataVessel();
            room_param.VarSetInt("LevelId", 1);
            room_param.VarSetInt("GameRule", (int)EGameRule.Normal);
            room_param.VarSetLong("RoomGoalScore", 1000000);
            var rule = new DataVessel();
            rule.TableAdd("RoomRule", "RoomLevel:i,MultipleList:s,FitMinFireSec:i");
            // Level 1 with MultipleList "10,50" and FitMinFireSec 90; the board's betMultiple
            // later reads 10, the first entry.
            rule.TableRowInsert("RoomRule", 0, 1, "10,50", 90);
            var unit_cfg = new DataVessel();
            unit_cfg.TableAdd("RoomUnitCfg", "RoomLevel:i,UnitID:s,Level:i,ArmorMin:i,ArmorMax:i,HitDownRate:d");

            var room = factory.CreateObject("GameRoom", "", 0).GetCmp<CmpGameRoom>(false);
            room.InitGameScene(new TileMapMgr(env, "Map/", CmpSceneBase.ModifyFlagOnChangeTileImp), EGameType.Normal, EGameRoomMode.PVPOnline, 0,
                modes, new DummySenders(), room_param, players, rule, unit_cfg, new DataVessel());
            room.BeginGame(-1);
            room.GetLocalGameBoard().ResumeGame();
            return room;
        }

        [Fact]
        public void AServerEventWaitsForItsTick()
        {
            var room = StartAirBattleRoom(1);
            var board = room.GetLocalGameBoard();
            // The boom result sits at tick 12 inside a bucket whose tail is 19; it spends 1 bomb
            // and gains 300 gold.
            room.ReceiveTickBucketInputFromArbiter(Bucket(19, new RecordEventBoomResult(1, 12, 0, 5, 1, 300, 0)));
            // Steps of 50 until tick 11, one short of the event; the 200-pass cap ends the loop
            // even if ticks stop advancing.
            for (int i = 0; i < 200 && board.curTick < 11; i++) room.UpdateGameScene(50);
            Assert.Equal(11, board.curTick);
            Assert.Equal(1000, board.gold);
            Assert.Equal(2, board.bomb);

            for (int i = 0; i < 200 && board.curTick < 19; i++) room.UpdateGameScene(50);
            // Past tick 12 the event has applied: 1000 + 300 = 1300 gold and 2 - 1 = 1 bomb.
            Assert.Equal(1300, board.gold);
            Assert.Equal(1, board.bomb);
        }

        [Fact]
        public void ABoomResultAddsItsCouponsToTheBoard()
        {
            var room = StartAirBattleRoom(1);
            var board = room.GetLocalGameBoard();
            room.ReceiveTickBucketInputFromArbiter(Bucket(19, new RecordEventBoomResult(1, 12, 0, 5, 1, 300, 7)));
            // Far more updates than needed, since the board stops at the tail tick 19, as the last
            // test shows.
            for (int i = 0; i < 100; i++) room.UpdateGameScene(100);
            Assert.Equal(1300, board.gold);
            // The role row starts coupon at 0, so 7 is exactly what the event added.
            Assert.Equal(7, board.coupon);
        }

        [Fact]
        public void TheOtherPlayersBoardObjectIsNotKept()
        {
            StartAirBattleRoom(1);
            int one_board = LogicSingleton<LogicCore>.Inst.ObjMgr.GetObjCount();
            var room = StartAirBattleRoom(2);
            Assert.NotNull(room.GetLocalGameBoard());
            // The second player's board is not returned, and the object count equals the
            // one-player room's, so no object remains for it.
            Assert.Null(room.GetGameBoard(1));
            Assert.Equal(one_board, LogicSingleton<LogicCore>.Inst.ObjMgr.GetObjCount());
        }

        [Fact]
        public void AirBattleBoardAdvancesOnlyToTheTailTickOfItsInput()
        {
            var env = new ElnoTestEnv();
            var factory = new ElnoTestFactory();
            ElnoTestEnv.InitCore(env, factory);
            AddMap(env, "AirMap", 10, 16, (x, row) => (int)ETile.Tile);
            LogicSingleton<GlobalCfg>.Inst.LoadFromFile("<Config><MapName Value='AirMap'/><BulletStoreCount Value='2'/><BulletStoreCountMax Value='4'/><MaxUnitCountInScene Value='20'/></Config>");
            LevelCfg.ReadCfgFile("<Config><Level LevelId='1' PlayerPrefabList='p' BulletPrefabList='b'/></Config>", "/Config/Level");
            UnitCfg.ReadCfgFile("<Config><Unit UnitID='FighterOfPlayer' UnitType='Army' CampType='Player' MoveMode='2' HitRadius='0.5' MoveSpeed='3' StoreCount='1' CarpetSize='1,1' CollisionSize='1,1'/></Config>", "/Config/Unit");

            var player = new DataVessel();
            player.TableAdd("role", "Id:ull,Gold:ll,Coupon:ll,AccPoint:ll,Bomb:ll");
            player.TableRowInsert("role", 0, (ulong)42, 1000L, 0L, 0L, 2L);
            var room_param = new DataVessel();
            room_param.VarSetInt("LevelId", 1);
            room_param.VarSetInt("GameRule", (int)EGameRule.Normal);
            room_param.VarSetLong("RoomGoalScore", 1000000);
            var rule = new DataVessel();
            rule.TableAdd("RoomRule", "RoomLevel:i,MultipleList:s,FitMinFireSec:i");
            rule.TableRowInsert("RoomRule", 0, 1, "10,50", 90);
            var unit_cfg = new DataVessel();
            unit_cfg.TableAdd("RoomUnitCfg", "RoomLevel:i,UnitID:s,Level:i,ArmorMin:i,ArmorMax:i,HitDownRate:d");

            var room = factory.CreateObject("GameRoom", "", 0).GetCmp<CmpGameRoom>(false);
            room.InitGameScene(new TileMapMgr(env, "Map/", CmpSceneBase.ModifyFlagOnChangeTileImp), EGameType.Normal, EGameRoomMode.PVPOnline, 0,
                new ListEx<EGameBoardMode> { EGameBoardMode.Record }, new DummySenders(), room_param, new ListEx<DataVessel> { player }, rule, unit_cfg, new DataVessel());
            var board = room.GetLocalGameBoard();
            Assert.NotNull(board);
            // Already set by InitGameScene, before BeginGame, from the first entry of
            // MultipleList.
            Assert.Equal(10, board.betMultiple);
            room.BeginGame(-1);
            board.ResumeGame();

            room.ReceiveTickBucketInputFromArbiter(Bucket(19, new RecordEventBoomResult(1, 12, 0, 5, 1, 300, 0)));
            for (int i = 0; i < 100; i++) room.UpdateGameScene(100);
            // Despite 100 updates of 100 the board stops at 19, the tail tick of the only input
            // received.
            Assert.Equal(19, board.curTick);
            Assert.Equal(1300, board.gold);
            Assert.Equal(1, board.bomb);

            // An empty bucket carries no events but moves the tail to 24, letting the board go on
            // exactly that far.
            room.ReceiveTickBucketInputFromArbiter(Bucket(24));
            for (int i = 0; i < 20; i++) room.UpdateGameScene(100);
            Assert.Equal(24, board.curTick);
        }
    }
}
