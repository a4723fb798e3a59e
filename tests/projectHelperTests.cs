/*
 * Checks projectHelper's work log against a new temporary project. newProject opens a project
 * under a unique temp path, passing true to the constructor, and calls initDb before returning it.
 * The tests add sessions by start timestamp and length in seconds, then read them back, total
 * them, delete one and try a repeated start.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace MyWorkTimer
{
    public class projectHelperTests
    {
        private projectHelper newProject()
        {
            projectHelper project = new projectHelper(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wtproj"), true);
            project.initDb();
            return project;
        }

        [Fact]
        public void sessionsAreListedFoundTotalledAndDeleted()
        {
            projectHelper project = newProject();
            project.addWork(1700000000, 90, "first");
            project.addWork(1700000001, 30, "second");

            DataTable work = project.getWork().Tables["work"];
            Assert.Equal(2, work.Rows.Count);
            // The session is looked up by its start time in the same text form that
            // unixTimestampToSane gives.
            Assert.Equal("30", project.getValue("amount", helpers.unixTimestampToSane(1700000001)));
            Assert.Equal(120, project.countSeconds());

            project.deleteWork(Convert.ToInt32(work.Rows[0]["id"]));
            Assert.Single(project.getWork().Tables["work"].Rows);
            Assert.Equal(30, project.countSeconds());
        }

        [Fact]
        public void aSecondSessionWithTheSameStartIsRefused()
        {
            projectHelper project = newProject();
            project.addWork(1700000000, 90, "first");

            Assert.Throws<Exception>(() => project.addWork(1700000000, 30, "again"));
            // The refused insert must leave the first session's 90 seconds as the whole total.
            Assert.Equal(90, project.countSeconds());
        }
    }
}
