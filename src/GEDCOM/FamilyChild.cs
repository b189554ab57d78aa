using GbConvert;

namespace GEDCOM
{
	public class FamilyChild
	{
		// Individual ID of child
		protected string m_ChildID;

		// Pedigree of parent. Assumes single family with parents
		// May be null for parents-only families
		protected string m_Pedigree;

		// This family
		protected Family m_Family;

		public FamilyChild(string childID, string pedigree)
		{
			m_ChildID = childID;
			m_Pedigree = pedigree;

			m_Family = new Family();
		}

		public string Child
		{
			get 
			{
				return m_ChildID;
			}
		}

		public string Pedigree
		{
			get
			{
				return m_Pedigree;
			}
		}

		public Family Family
		{
			get 
			{
				return m_Family;
			}
			set 
			{
				m_Family = value;
			}
		}
	}
}
