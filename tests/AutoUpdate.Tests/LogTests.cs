/*
 * Checks, through a station window and the SQL Server stub, how the update flag is stored and read
 * back, and how events and errors reach their log files and the EventLog table. Each test resets
 * the station first; the stub's table is only ever appended to, so rows are counted before a
 * test's calls.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace AutoUpdate.Tests
{
    public class LogTests
    {
        [Fact]
        public void FlagRoundTripsThroughTheStationDatabase()
        {
            Station.Reset();
            AutoUpdated window = Station.NewWindow();

            Assert.Equal(true, Station.Call(window, "SetFlagUpdatedProgress", "13"));
            Assert.Equal("13", Station.Flag);

            Station.Flag = "3";
            // A stored 3 must read back as 39.
            Assert.Equal("39", Station.Call(window, "ReadFlagUpdatedProgress"));
        }

        [Fact]
        public void EventsGoToTheFileAndFlaggedOnesToTheEventLogTable()
        {
            Station.Reset();
            int rows = Station.Sql().EventLog.Count;
            ClsEventLog log = new ClsEventLog();

            log.WriteToEventlog("Plain event", "", "500", false);
            log.WriteToEventlog("Flagged event", "note", "4004", true);
            // The identical flagged event repeated adds neither a file line nor a row, as the
            // counts of two lines and one row show.
            log.WriteToEventlog("Flagged event", "note", "4004", true);

            string[] lines = File.ReadAllLines(Station.PathOf("Agas/TankPumpInventory/Log/Eventlog.dat"));
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("; CalvaLor: Plain event;", lines[0]);
            Assert.EndsWith("; CalvaLor: Flagged event;note", lines[1]);
            var added = Station.Sql().EventLog.Skip(rows).ToList();
            Assert.Single(added);
            Assert.Equal("Flagged event;note", added[0]["Description"]);
            Assert.Equal("4004", added[0]["Flag"]);
            // Id arrives as the string it was bound with, while Status, an int here, came as a
            // bare number in the statement.
            Assert.Equal("3", added[0]["Id"]);
            Assert.Equal(1, added[0]["Status"]);
        }

        [Fact]
        public void EventsNeedTheirFileWhileErrorsCreateTheirs()
        {
            Station.Reset();
            int rows = Station.Sql().EventLog.Count;
            File.Delete(Station.PathOf("Agas/TankPumpInventory/Log/Eventlog.dat"));

            new ClsEventLog().WriteToEventlog("Lost event", "", "4004", true);
            new ErrorLogger().WriteToErrorLog("Sub", "Description", "Source", "Number");

            // Without Eventlog.dat the event is dropped from file and table alike, while the error
            // logger creates Errorlog.dat.
            Assert.False(File.Exists(Station.PathOf("Agas/TankPumpInventory/Log/Eventlog.dat")));
            Assert.Equal(rows, Station.Sql().EventLog.Count);
            Assert.EndsWith("; CalvaLor: Number;Sub;Description;Source", File.ReadAllText(Station.PathOf("Agas/TankPumpInventory/Log/Errorlog.dat")).Trim());
        }
    }
}
