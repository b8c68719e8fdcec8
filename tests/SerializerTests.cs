using System.Collections.Generic;
using Algorithms;
using Behaviors;
using Xunit;

namespace Tests
{
    /// <summary>The project's text serializer, through Behaviors.Serializer as config and settings use it.</summary>
    public class SerializerTests
    {
        /// <summary>A data class carrying the project's member attributes.</summary>
        public sealed class Crate
        {
            [JsonMember("n")]
            public string Name;

            [JsonMember(PropertyName = "id", Required = RequiredMode.Always)]
            public long Id;

            [JsonMember(Ignore = true)]
            public string Note;

            [JsonMember("w")]
            public double Weight;

            [JsonMember("tags")]
            public List<string> Tags;

            public int Unmarked;

            private Crate()
            {
            }

            public Crate(long id)
            {
                Id = id;
            }
        }

        [Fact]
        public void RenamedRequiredAndIgnoredMembersRoundTrip()
        {
            var serializer = new Serializer(null);
            var crate = new Crate(42) { Name = "box \"A\"", Note = "not written", Weight = 1.5, Tags = new List<string> { "x", "y" }, Unmarked = 7 };

            string text = serializer.Serialize(crate);

            Assert.Contains("\"n\":\"box \\\"A\\\"\"", text);
            Assert.Contains("\"id\":42", text);
            Assert.DoesNotContain("Note", text);
            Assert.DoesNotContain("Unmarked", text);

            Crate copy = serializer.DeserializeTyped<Crate>(text);

            Assert.Equal(42L, copy.Id);
            Assert.Equal("box \"A\"", copy.Name);
            Assert.Equal(1.5, copy.Weight);
            Assert.Equal(new[] { "x", "y" }, copy.Tags);
            Assert.Null(copy.Note);
            Assert.Equal(0, copy.Unmarked);
        }

        [Fact]
        public void IgnoredMemberInTheTextIsNotRead()
        {
            var serializer = new Serializer(null);

            Crate copy = serializer.DeserializeTyped<Crate>("{\"id\":1,\"Note\":\"n\",\"Unmarked\":3}");

            Assert.Equal(1L, copy.Id);
            Assert.Null(copy.Note);
            Assert.Equal(0, copy.Unmarked);
        }

        [Fact]
        public void MissingRequiredMemberIsReported()
        {
            var serializer = new Serializer(null);

            var error = Assert.Throws<PageFormatException>(() => serializer.DeserializeTyped<Crate>("{\"n\":\"box\",\"w\":2}"));

            Assert.Contains("'id'", error.Message);
        }
    }
}
