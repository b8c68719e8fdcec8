using System;
using System.Collections;
using App.Actions;
using App.Core;
using Collections;
using Common2;
using Xunit;

namespace Tests
{
    /// <summary>The project's typed lists and their wrappers.</summary>
    public class CollectionTests
    {
        /// <summary>A list that refuses duplicates refuses a batch holding one item twice, from an
        /// array or from a list, and is left unchanged.</summary>
        [Fact]
        public void AUniqueListRefusesABatchThatHoldsAnItemTwice()
        {
            ItemList items = ItemList.Unique(new ItemList());
            Refused(items, () => items.AddRange(new ListItem2[2]), () => items.AddRange(new ItemList(new ListItem2[2])));
            ObjectList objects = ObjectList.Unique(new ObjectList());
            Refused(objects, () => objects.AddRange(new ListItem[2]), () => objects.AddRange(new ObjectList(new ListItem[2])));
            Complex[] pairs = { new Complex(1f, 2f), new Complex(1f, 2f) };
            ElementList elements = ElementList.FixedSize(new ElementList());
            Refused(elements, () => elements.AddRange(pairs), () => elements.AddRange(new ElementList(pairs)));
            ElementList2 elements2 = ElementList2.Unique(new ElementList2());
            Refused(elements2, () => elements2.AddRange(new Element2[2]), () => elements2.AddRange(new ElementList2(new Element2[2])));
            FloatList floats = FloatList.FixedSize(new FloatList());
            Refused(floats, () => floats.AddRange(new[] { 1f, 1f }), () => floats.AddRange(new FloatList(new[] { 1f, 1f })));
            IntArrayList ints = IntArrayList.Unique(new IntArrayList());
            Refused(ints, () => ints.AddRange(new[] { 1, 1 }), () => ints.AddRange(new IntArrayList(new[] { 1, 1 })));
            AreaRect[] rects = { new AreaRect(1f, 1f, 2f, 2f), new AreaRect(1f, 1f, 2f, 2f) };
            ComponentList components = ComponentList.Unique(new ComponentList());
            Refused(components, () => components.AddRange(rects), () => components.AddRange(new ComponentList(rects)));
            DoubleList doubles = DoubleList.FixedSize(new DoubleList());
            Refused(doubles, () => doubles.AppendArray(new[] { 1.0, 1.0 }), () => doubles.AppendList(new DoubleList(new[] { 1.0, 1.0 })));
            ClientConfig[] points = { new ClientConfig(1f, 2f, 3f), new ClientConfig(1f, 2f, 3f) };
            CsList configs = CsList.WithoutDuplicates(new CsList());
            Refused(configs, () => configs.AppendArray(points), () => configs.AppendList(new CsList(points)));
        }

        /// <summary>DoubleList's synchronized wrapper takes values; its read-only one refuses
        /// them.</summary>
        [Fact]
        public void ADoubleListsSynchronizedWrapperTakesValuesAndItsReadOnlyOneRefusesThem()
        {
            DoubleList synchronized = DoubleList.Synchronized(new DoubleList());
            synchronized.IndexOf(1.0);
            Assert.Equal(1, synchronized.Count);
            Assert.Throws<NotSupportedException>(() => DoubleList.ReadOnly(new DoubleList()).IndexOf(1.0));
        }

        private static void Refused(ICollection list, params Action[] adds)
        {
            foreach (Action add in adds)
            {
                Assert.Throws<NotSupportedException>(add);
                Assert.Equal(0, list.Count);
            }
        }
    }
}
