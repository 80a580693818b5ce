/*
 * Steps through a schedule's operating days from a seed date-time, in either direction. The first
 * move stays on the seed's date when that date is an operating day and the seed is either before
 * the shift end (forward) or after the shift start (backward). Otherwise it lands on the nearest
 * operating day in that direction. Later moves step on from Current, and both directions share one
 * cursor.
 */
using System;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
	/// <summary>
	/// Calculate the next/previous operating day
	/// </summary>
	public class OperatingDayNavigator
	{
		private OperatingSchedule _operatingSchedule;
		private DateTime _dayCursor;
		private DateTime _seedDateTime;
		private OperatingDay _current;

		public OperatingDay Current
		{
			get { return _current; }
		}

        public OperatingDayNavigator(DateTime seedDateTime, OperatingSchedule operatingSchedule)
		{				
			this._seedDateTime = seedDateTime;
			this._operatingSchedule = operatingSchedule;
		}


		public void MoveNext()
		{
			if (_current == null) 
			{
				InitializeMoveNext();
				return;
			}

			_dayCursor = _dayCursor.AddDays(1);
			if (_operatingSchedule.IsOperatingDay(_dayCursor))
			{				
				_current = new OperatingDay(_dayCursor, _operatingSchedule);
			}
			else
			{
				MoveNext();
			}		
		}

		public void MovePrevious()
		{
			if (_current == null) 
			{
				InitializeMovePrevious();
                return;
			}

			_dayCursor = _dayCursor.AddDays(-1);
			if (_operatingSchedule.IsOperatingDay(_dayCursor))
			{				
				_current = new OperatingDay(_dayCursor, _operatingSchedule);
			}
			else
			{
				MovePrevious();
			}		
		}

		private void InitializeMoveNext()
		{
			DateTime seedDate = new DateTime(_seedDateTime.Year, _seedDateTime.Month, _seedDateTime.Day);
			_dayCursor = seedDate;
			// Setting Current before the check makes the recursive MoveNext take the stepping
			// branch instead of initializing again.
			_current = new OperatingDay(_dayCursor, _operatingSchedule);			
			
			// Example: a seed of Saturday 10:00 on a Monday-to-Friday schedule fails here, so
			// MoveNext steps to Sunday, then to Monday, and Current becomes Monday.
			if (_operatingSchedule.IsBeforeOperatingEnd(_seedDateTime) == false ||
				_operatingSchedule.IsOperatingDay(_seedDateTime) == false)
			{
				MoveNext();
			}
		}

		private void InitializeMovePrevious()
		{
			DateTime seedDate = new DateTime(_seedDateTime.Year, _seedDateTime.Month, _seedDateTime.Day);
			_dayCursor = seedDate;
			_current = new OperatingDay(_dayCursor, _operatingSchedule);

			if (_operatingSchedule.IsAfterOperatingStart(_seedDateTime) == false ||
				_operatingSchedule.IsOperatingDay(_seedDateTime) == false)
			{
				MovePrevious();
			}
		}		
	}
}
