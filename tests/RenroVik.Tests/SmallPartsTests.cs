using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using External.Lib.LibExt.Rive;
using RenroVik;
using Xunit;

namespace RenroVik.Tests
{
    public class SmallPartsTests
    {
        [Fact]
        public void LogicalComparerSortsNumbersBySizeAndSymbolsFirst()
        {
            Assert.True(StringLogicalComparer.Compare("alpha2", "alpha100", false) < 0);
            Assert.True(StringLogicalComparer.Compare("_beta", "alpha", false) < 0);
            Assert.True(StringLogicalComparer.Compare("ab", "abc", false) < 0);
            Assert.Equal(0, StringLogicalComparer.Compare("File7", "file7", false));
        }

        [Fact]
        public void ZeroesFirstPutsLeadingZerosBeforeTheValue()
        {
            Assert.True(StringLogicalComparer.Compare("009", "1", false) > 0);
            Assert.True(StringLogicalComparer.Compare("009", "1", true) < 0);
            Assert.True(StringLogicalComparer.Compare("01", "1", false) < 0);
        }

        [Fact]
        public void FileSystemInfoComparerSortsNamesNaturally()
        {
            List<FileSystemInfo> items = new List<FileSystemInfo>
            {
                new FileInfo("/tmp/track10.mp3"), null, new FileInfo("/tmp/track2.mp3"), new FileInfo("/tmp/track1.mp3")
            };
            items.Sort(new FileSystemInfoComparer());
            Assert.Null(items[0]);
            Assert.Equal(new[] { "track1.mp3", "track2.mp3", "track10.mp3" }, items.Skip(1).Select(i => i.Name));
        }

        [Fact]
        public void RiveHonorsCountEmptyEntriesEscapesAndQuotes()
        {
            Assert.Equal(new[] { "a", "b,c,d" }, "a,b,c,d".Rive(2, ','));
            Assert.Equal(new[] { "a", "b" }, "a,,b,".Rive(Option.RemoveEmptyEntries, ','));
            Assert.Equal(new[] { "a", "", "b", "" }, "a,,b,".Rive(','));
            Assert.Equal(new[] { @"a\,b", "c" }, @"a\,b,c".Rive(Option.HonorEscapes, ','));
            Assert.Equal(new[] { "\"a,b\"", "c" }, "\"a,b\",c".Rive(Option.HonorQuotes, ','));
            Assert.Equal(new[] { "'a b'", "c" }, "'a b' c".Rive(Option.HonorApostrophes));
            Assert.Equal(new[] { "say", @"""hi\""" }, @"say ""hi\""".Rive(Option.HonorQuotes | Option.HonorEscapes, ' '));
            Assert.Equal(new[] { "say", @"'hi\'" }, @"say 'hi\'".Rive(Option.HonorApostrophes | Option.HonorEscapes, ' '));
            Assert.Empty("a,b".Rive(0, ','));
        }

        [Fact]
        public void LimitedDictionaryEvictsTheOldestEntryAtTheLimit()
        {
            LimitedDictionary<string, int> cache = new LimitedDictionary<string, int>(2);
            cache.Add("a", 1);
            cache.Add("b", 2);
            cache.Add("c", 3);
            int value;
            Assert.False(cache.TryGetValue("a", out value));
            Assert.True(cache.TryGetValue("b", out value));
            Assert.True(cache.TryGetValue("c", out value));
            Assert.Equal(3, value);
        }

        private class FailingOnceWork : StaHelper
        {
            public readonly List<ApartmentState> Attempts = new List<ApartmentState>();
            public readonly ManualResetEvent Retried = new ManualResetEvent(false);

            protected override void Work()
            {
                this.Attempts.Add(Thread.CurrentThread.GetApartmentState());
                if (this.Attempts.Count == 1)
                    throw new InvalidOperationException("first try fails");
                this.Retried.Set();
            }
        }

        [Fact]
        public void StaHelperRunsOnAnStaThreadAndRetriesOnce()
        {
            FailingOnceWork work = new FailingOnceWork();
            work.Go();
            Assert.True(work.Retried.WaitOne(10000));
            Assert.Equal(new[] { ApartmentState.STA, ApartmentState.STA }, work.Attempts.ToArray());
        }

        [Fact]
        public void TopBarIconFullNameComesFromItsFileSystemInfo()
        {
            TopBarIcon icon = new TopBarIcon { Path = "/somewhere/else" };
            Assert.Equal("/somewhere/else", icon.GetFullName());
            icon.FileSystemInfo = new XSystem.IO.FileSystemInfoEx(Path.GetTempPath());
            Assert.Equal(new XSystem.IO.FileSystemInfoEx(Path.GetTempPath()).FullName, icon.GetFullName());
        }
    }
}
