/*
 * Checks that ConvertJsonToArray returns the subscription key and the region of the first entry in
 * Documents, and that it ignores any later entries.
 */
using JsonToObject;
using System;
using Xunit;

namespace SmartConference.Tests
{
    public class DeserializeObjectTests
    {
        [Fact]
        public void TheFirstDocumentGivesTheKeyAndTheRegion()
        {
            string reply = "{\"_rid\":\"r1\",\"Documents\":[{\"id\":\"1\",\"subscriptionKey\":\"key-1\",\"region\":\"japaneast\"},"
                + "{\"id\":\"2\",\"subscriptionKey\":\"key-2\",\"region\":\"eastus\"}],\"_count\":\"2\"}";

            Assert.Equal(new[] { "key-1", "japaneast" }, new DeserializeObject().ConvertJsonToArray(reply));
        }

        [Fact]
        public void AReplyWithNoDocumentsThrows()
        {
            // An empty Documents array throws IndexOutOfRangeException instead of giving an empty
            // array, so callers have to expect the throw.
            Assert.Throws<IndexOutOfRangeException>(() => new DeserializeObject().ConvertJsonToArray("{\"_rid\":\"r1\",\"Documents\":[],\"_count\":\"0\"}"));
        }
    }
}
