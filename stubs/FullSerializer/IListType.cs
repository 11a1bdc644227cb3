// Stand-in for FullSerializer's test-support interface IListType (jacobdufault/fullserializer tests).
using System.Collections.Generic;

public interface IListType : IList<int>
{
}
