/*
 * Lets an enumerator be used where an IEnumerable is expected. Every GetEnumerator call returns
 * the same enumerator, so it can be walked only once.
 */
using System.Collections;
using System.Collections.Generic;

public class Iterator<T> : IEnumerable<T>, IEnumerable
{
	public Iterator(IEnumerator<T> iter)
	{
		m_iterator = iter;
	}
	
	public Iterator(IEnumerable<T> enumerable)
	{
		m_iterator = enumerable.GetEnumerator();
	}
	
	public IEnumerator<T> GetEnumerator()
	{
		return m_iterator;
	}
	
	IEnumerator IEnumerable.GetEnumerator()
	{
		return m_iterator;
	}
	
	IEnumerator<T> m_iterator;
}
