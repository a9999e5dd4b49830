using System;
using System.Collections.Generic;
using MisaDex.Mvvm;
using Xunit;

namespace WpfSnapClient.Tests {
    public class NotifyPropertyChangedBaseTests {
        private class Model : NotifyPropertyChangedBase {
            public string NameField = string.Empty;
            private string _name;
            private int _count;

            public string Name {
                get { return _name; }
                set { SafeSetProperty(ref _name, value, () => this.Name); }
            }

            public void SetCount(int value) {
                SetProperty(ref _count, value, "Count", "Total");
            }

            public void SetThroughMethod(string value) {
                // A method call names no property, so this helper is expected to throw
                // ArgumentException.
                SafeSetProperty(ref _name, value, () => this.ToString());
            }

            public void SetThroughField(string value) {
                // A field access is not a property either, which is what NameField exists to show.
                SafeSetProperty(ref _name, value, () => this.NameField);
            }
        }

        [Fact]
        public void SafeSetPropertyRaisesOnlyForAChange() {
            var model = new Model();
            var raised = new List<string>();
            model.PropertyChanged += (sender, eventArgs) => raised.Add(eventArgs.PropertyName);

            model.Name = "a";
            // Same value again, so no second event is expected.
            model.Name = "a";

            Assert.Equal(new[] { "Name" }, raised);
            Assert.Equal("a", model.Name);
        }

        [Fact]
        public void SetPropertyRaisesTheDependentNames() {
            var model = new Model();
            var raised = new List<string>();
            model.PropertyChanged += (sender, eventArgs) => raised.Add(eventArgs.PropertyName);

            model.SetCount(3);

            // One change raises both names, in the order passed.
            Assert.Equal(new[] { "Count", "Total" }, raised);
        }

        [Fact]
        public void SafeSetPropertyRefusesALambdaThatNamesNoProperty() {
            var model = new Model();

            Assert.Throws<ArgumentException>(() => model.SetThroughMethod("a"));
            Assert.Throws<ArgumentException>(() => model.SetThroughField("a"));
            // _name starts null, so null here shows that both refused calls left the field
            // unassigned.
            Assert.Null(model.Name);
        }
    }
}
