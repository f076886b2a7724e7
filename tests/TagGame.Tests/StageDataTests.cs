/*
 * Loads stage 1 and its field, then checks the player start, the clear day, the enemy count per
 * kind, sample positions and walls. It also checks that a stage number without files raises the
 * static GameRule.Error flag and leaves no blocks. Because the flag is shared, each test clears it
 * before loading.
 */
using Microsoft.Xna.Framework;
using TagGame;
using Xunit;

namespace TagGame.Tests
{
    public class StageDataTests
    {
        [Fact]
        public void Stage1FilesGiveStartCellClearDayEnemyCellsAndWalls()
        {
            GameRule.Error = false;
            StageData.Initialize(1);
            // Reset comes before Initialize, so Block holds only this stage's entries.
            FieldManager.Reset();
            FieldManager.Initialize(1);

            Assert.False(GameRule.Error);
            // Cells are scaled by ChipSize with y at 0, so cell (2,2) becomes (2*ChipSize, 0,
            // 2*ChipSize).
            Assert.Equal(new Vector3(2 * GameRule.ChipSize, 0, 2 * GameRule.ChipSize), StageData.PlayerFirstPos);
            Assert.Equal(1, StageData.ClearDay);
            Assert.Single(StageData.EnemyFirstPos[(int)StageData.EnemyKind.Green]);
            Assert.Single(StageData.EnemyFirstPos[(int)StageData.EnemyKind.Red]);
            Assert.Equal(2, StageData.EnemyFirstPos[(int)StageData.EnemyKind.Blue].Count);
            Assert.Equal(new Vector3(9 * GameRule.ChipSize, 0, 2 * GameRule.ChipSize),
                StageData.EnemyFirstPos[(int)StageData.EnemyKind.Red][0]);
            // Field1.txt: the border and four pillars are walls, raised one chip height.
            Assert.Contains(FieldManager.Block, b => b.EntryType == BlockType.Block
                && b.Position == new Vector3(4 * GameRule.ChipSize, GameRule.ChipHeight, 4 * GameRule.ChipSize));
            // The player's start cell (2,2) holds no wall.
            Assert.DoesNotContain(FieldManager.Block, b => b.EntryType == BlockType.Block
                && b.Position == new Vector3(2 * GameRule.ChipSize, GameRule.ChipHeight, 2 * GameRule.ChipSize));
            Assert.NotEmpty(FieldManager.SearchManager.Chips);
        }

        [Fact]
        public void MissingStageFilesSetError()
        {
            GameRule.Error = false;
            StageData.Initialize(99);
            Assert.True(GameRule.Error);

            GameRule.Error = false;
            FieldManager.Reset();
            FieldManager.Initialize(99);
            Assert.True(GameRule.Error);
            Assert.Empty(FieldManager.Block);
            // The flag is cleared again so it does not carry into later tests.
            GameRule.Error = false;
        }
    }
}
