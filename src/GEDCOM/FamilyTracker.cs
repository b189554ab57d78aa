/*
 * Groups people into families keyed by parent names. FindAdd looks up or creates a couple in one
 * shared table, where each name maps to the list of families that name belongs to; Find only looks
 * up. Children are first recorded through SetFather and SetMother, which keep one FamilyChild
 * entry per child and pedigree. CheckAll then moves each entry with a known parent into the
 * matching couple's family. AllFamilies gathers each family once and marks it through Processed.
 */
using System;
using System.Collections;
namespace GEDCOM
{
	public class FamilyTracker
	{
		/// <summary>
		/// Maps a person's name to an ArrayList of the Family records that name appears in; the
		/// constructor makes motherHash point at this same table.
		/// </summary>
		protected Hashtable fatherHash;
		protected Hashtable motherHash;
		/// <summary>
		/// Maps a child's name to an ArrayList of FamilyChild entries; FindAddChild reuses an entry
		/// with a matching pedigree and otherwise adds one.
		/// </summary>
		protected Hashtable childHash;

		/// <summary>
		/// Turns a child's gathered parent names into a couple's family: if at least one parent is
		/// known, FindAdd finds or creates the couple, the child is added, and the couple's ID is
		/// copied back onto the entry's Family. Returns null when neither parent is set.
		/// </summary>
		protected  Family CheckFull( FamilyChild familyChild )
		{
			Family target;
			if( familyChild.Family.Father != null || familyChild.Family.Mother != null )
			{
				target = this.FindAdd( familyChild.Family.Father, familyChild.Family.Mother, null );
				target.AddChild( familyChild.Child );
				familyChild.Family.ID = target.ID;
			}
			else
				target = null;
			return target;
		}

		public  FamilyTracker()
		{
			this.fatherHash = new Hashtable();
			// Both fields share one table, so a name's list holds its families whether that name
			// was given as father or as mother.
			this.motherHash = this.fatherHash;
			this.childHash = new Hashtable();
		}

		/// <summary>
		/// Returns null when both names are equal, including both null. A match accepts the parents
		/// in either order, so FindAdd("A","B") and FindAdd("B","A") return the same Family.
		/// </summary>
		public  Family FindAdd( string father, string mother, GbConvert.Event evt )
		{
			Family target;
			ArrayList fatherList, motherList = null;

			target = null;

			if( father != mother )
			{
				if( father != null )
				{
					motherList = (ArrayList )this.fatherHash[father];
					if ( motherList == null )
					{
						motherList = new ArrayList();
						this.fatherHash[father] = motherList;
					}
				}

				fatherList = null;
				if ( mother != null )
				{
					fatherList = (ArrayList )this.motherHash[mother];
					if ( fatherList == null )
					{
						fatherList = new ArrayList();
						this.motherHash[mother] = fatherList;
					}
				}

				//check to see if this family already exists
				if ( motherList != null )
				{
					// When the father has a list, only that list is searched; a family created
					// here is added to each non-null parent's list.
					foreach( Family test in motherList )
					{
						if ( test.Father == father && test.Mother == mother ||
							test.Father == mother && test.Mother == father )
						{
							target = test;
							break;
						}
					}
				}
				else if ( fatherList != null )
				{
					foreach( Family test in fatherList )
					{
						if ( test.Father == father && test.Mother == mother ||
							test.Father == mother && test.Mother == father )
						{
							target = test;
							break;
						}
					}
				}


				// With one parent null, the new family goes only into the other parent's list.
				if ( target == null )
				{
					target = new Family();
					target.Father = father;
					target.Mother = mother;
					if ( motherList != null && !motherList.Contains( target ) )
						motherList.Add( target );
					if ( fatherList != null && !fatherList.Contains( target ) )
						fatherList.Add( target );
				}

				// The event is attached whether the family was just found or just created.
				if ( evt != null )
					target.AddEvent( evt );
			}
			else
				target = null;

			return target;
		}

		/// <summary>
		/// Same matching as FindAdd, but it creates no lists or families; it returns null for equal
		/// names or when no family matches.
		/// </summary>
		public  Family Find( string father, string mother )
		{
			Family target, fam;
			IEnumerator e, e2;
			ArrayList fatherList;
			ArrayList motherList = null;

			if( father != mother )
			{
				motherList = (ArrayList )this.fatherHash[father];
				fatherList = (ArrayList )this.motherHash[mother];

				if ( motherList != null )
				{
					e = motherList.GetEnumerator();
					while( e.MoveNext())
					{
						target = (Family )e.Current;
						if ( target.Father == father && target.Mother == mother ||
							target.Father == mother && target.Mother == father )
						{
							return target;
						}
					}
				}
				if ( fatherList != null )
				{
					e2 = fatherList.GetEnumerator();
					while( e2.MoveNext())
					{
						fam = (Family )e2.Current;
						if ( fam.Father == father && fam.Mother == mother ||
							fam.Father == mother && fam.Mother == father )
						{
							return fam;
						}
					}
				}
				fam = null;
			}
			else
				fam = null;

			return fam;
		}

		/// <summary>
		/// Records a father on the child's entry for this pedigree, creating the entry if needed;
		/// nothing happens if child or father is empty. The entry is tied to a couple only later,
		/// by CheckAll.
		/// </summary>
		public  void SetFather( string child, string father, string pedigree )
		{
			FamilyChild family = null;

			if( !Utils.IsEmptyField( child ) && !Utils.IsEmptyField( father ) )
			{
				family = this.FindAddChild( child, pedigree );
				family.Family.Father = father;
			}
		}

		public  void SetMother( string child, string mother, string pedigree )
		{
			FamilyChild family = null;

			if( !Utils.IsEmptyField( child ) && !Utils.IsEmptyField( mother ))
			{
				family = this.FindAddChild( child, pedigree );
				family.Family.Mother = mother;
			}
		}

		/// <summary>
		/// Runs CheckFull on every child entry, so it belongs after the SetFather and SetMother
		/// calls; entries with no parent set are left unlinked.
		/// </summary>
		public  void CheckAll()
		{
			IEnumerator e, e2;
			FamilyChild family;
			ArrayList familyList = null;

			e2 = this.childHash.Values.GetEnumerator();
			try
			{
				while( e2.MoveNext())
				{
					familyList = (ArrayList )e2.Current;
					e = familyList.GetEnumerator();
					try
					{
						while( e.MoveNext())
						{
							family = (FamilyChild )e.Current;
							this.CheckFull( family );
						}
					}
					finally
					{
						if ( e is IDisposable ) ((IDisposable )e).Dispose();
					}

				}
			}
			finally
			{
				if ( e2 is IDisposable ) ((IDisposable )e2).Dispose();
			}
		}

		/// <summary>
		/// A null pedigree takes the child's first entry, whatever its pedigree; otherwise only an
		/// exact match is reused. With entries "birth" and "adopted", FindAddChild(c, null) returns
		/// "birth", while FindAddChild(c, "foster") adds a third entry.
		/// </summary>
		public  FamilyChild FindAddChild( string child, string pedigree )
		{
			FamilyChild target;
			ArrayList childFamilies = null;

			IEnumerator e = null;
			FamilyChild fam2 = null;

			childFamilies = (ArrayList )this.childHash[child];
			if ( childFamilies == null )
			{
				childFamilies = new ArrayList();
				this.childHash[child] = childFamilies;
			}

			target = null;
			e = childFamilies.GetEnumerator();
			try
			{
				while( e.MoveNext())
				{

					fam2 = (FamilyChild )e.Current;
					if ( pedigree == null || fam2.Pedigree == pedigree )
					{
						target = fam2;
						break;
					}
				}
			}
			finally
			{
				if ( e is IDisposable ) ((IDisposable )e).Dispose();
			}

			if ( target == null )
			{
				target = new FamilyChild( child, pedigree );
				childFamilies.Add( target );
			}

			return target;
		}

		/// <summary>
		/// Returns null for a child that was never recorded.
		/// </summary>
		public  ArrayList FamiliesForChild( string child )
		{
			return (ArrayList )this.childHash[child];
		}

		/// <summary>
		/// Sorts the stored list in place with the default comparer, so the table's own order
		/// changes. Because both tables are one, ByMother with the same name returns this same
		/// list.
		/// </summary>
		public  ArrayList ByFather( string father )
		{
			ArrayList a = (ArrayList )this.fatherHash[father];

			if ( a != null )
			{
				a.Sort( null );
			}

			return a;
		}

		public  ArrayList ByMother( string mother )
		{
			ArrayList a = (ArrayList )this.motherHash[mother];

			if ( a != null )
			{
				a.Sort( null );
			}

			return a;
		}

		/// <summary>
		/// Collects families whose Processed is 0 and sets it to 1, so a family listed under both
		/// parents appears once. Families already marked before the call are left out.
		/// </summary>
		public  ArrayList AllFamilies()
		{
			ArrayList l = null;

			ArrayList list;
			IEnumerator e, e2;
			Family fam, myfam;

			l = new ArrayList();
			e2 = this.fatherHash.Values.GetEnumerator();
			try
			{
				while( e2.MoveNext())
				{
					list = (ArrayList )e2.Current;
					e = list.GetEnumerator();
					try
					{
						while( e.MoveNext())
						{
							myfam = (Family )e.Current;
							if ( myfam.Processed == 0 )
							{
								myfam.Processed = 1;
								if ( !l.Contains( myfam ) )
									l.Add( myfam );
							}
						}
					}
					finally
					{
						if ( e is IDisposable ) ((IDisposable )e).Dispose();
					}
				}
			}
			finally
			{
				if ( e2 is IDisposable ) ((IDisposable )e2).Dispose();
			}

			// This walks the same table again because motherHash is fatherHash; the Processed mark
			// keeps any family from being added twice.
			e = this.motherHash.Values.GetEnumerator();
			try
			{
				while( e.MoveNext())
				{
					list = (ArrayList )e.Current;
					e2 = list.GetEnumerator();
					try
					{
						while( e2.MoveNext())
						{
							fam = (Family )e2.Current;
							if ( fam.Processed == 0 )
							{
								fam.Processed = 1;
								if ( !l.Contains ( fam ) )
									l.Add( fam );
							}
						}
					}
					finally
					{
						if ( e2 is IDisposable ) ((IDisposable )e2).Dispose();
					}
				}
			}
			finally
			{
				if ( e is IDisposable ) ((IDisposable )e).Dispose();
			}

			return l;
		}
	}
}
