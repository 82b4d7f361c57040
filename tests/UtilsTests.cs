/*
 * Unit tests for the Utils helpers. The nested Sample subclass exposes the protected
 * RaisePropertyChanged, and each test checks one rule of NotificationObject, Hresult, General or
 * WinVersions.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Octane.Utils;
using Xunit;

namespace Octane.Tests {
    public class UtilsTests {
        private class Sample : NotificationObject {
            public string Name { get; set; }

            /// <summary>
            /// Makes the protected RaisePropertyChanged callable from the tests.
            /// </summary>
            public void Raise<T>(Expression<Func<T>> propertyExpression) {
                RaisePropertyChanged(propertyExpression);
            }
        }

        [Fact]
        public void RaisePropertyChangedNamesTheExpressionsMember() {
            var sample = new Sample();
            // A null bootstrapper suffices here. The expression is only inspected for its member
            // name, never run, so no Model member is evaluated.
            var model = new Model(null);
            string raised = null;
            sample.PropertyChanged += (sender, e) => raised = e.PropertyName;

            sample.Raise(() => sample.Name);
            Assert.Equal("Name", raised);

            // As the InstallDirectory setter does: a property of another object.
            sample.Raise(() => model.ExecutablePath);
            Assert.Equal("ExecutablePath", raised);
        }

        [Fact]
        public void HresultSucceedsOnlyForNonNegativeStatus() {
            Assert.True(Hresult.Succeeded(0));
            // 0x80070643 has the top bit set. As an int it is negative, so it counts as a failure.
            Assert.False(Hresult.Succeeded(unchecked((int)0x80070643)));
        }

        [Fact]
        public void IsEnoughSpaceThrowsForARootThatIsNoDrive() {
            Assert.Throws<ArgumentException>(() => General.IsEnoughSpace(""));
        }

        [Fact]
        public void WindowsVersionIsUnknownOffWindowsNT() {
            // This test passes only off Windows NT. On Windows this first assert fails.
            Assert.NotEqual(PlatformID.Win32NT, Environment.OSVersion.Platform);
            Assert.Equal(WindowsVersion.Unknown, WinVersions.GetCurrentWindowsVersion());
        }
    }
}
