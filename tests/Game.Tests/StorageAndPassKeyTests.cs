using System.Linq;
using Lordato.Storage;
using Lordato.Utils;
using Xunit;

namespace Game.Tests
{
    public class StorageAndPassKeyTests
    {
        [Fact]
        public void PassKeyPadsShortSumsCutsLongOnesAndMapsDigitsToLetters()
        {
            // "A" sums to 65: padded to 6500 -> S A G G
            Assert.Equal("SAGG", PassKeyCryption.toPassKey("A"));
            // 'z' x 100 sums to 12200: front cut to 2200 -> R R G G
            Assert.Equal("RRGG", PassKeyCryption.toPassKey(new string('z', 100)));
            // every digit maps to a capital letter
            Assert.Equal("CGGE", PassKeyCryption.toPassKey(new string('d', 139) + "e"));
        }

        [Fact]
        public void FirstTimeInitReplacesAllLevelListsWithOneBasedTags()
        {
            StoredStats stats = new StoredStats();
            stats.CampLevels.Add(new StoredStats.Level());
            StoredStats.firstTimeInit(stats);

            Assert.Equal(Enumerable.Range(1, 12), stats.CampLevels.Select(l => l.LevelTag));
            Assert.Equal(Enumerable.Range(1, 42), stats.ChallengeLevels.Select(l => l.LevelTag));
            Assert.Equal(Enumerable.Range(1, 42), stats.MultiLevels.Select(l => l.LevelTag));
        }
    }
}
