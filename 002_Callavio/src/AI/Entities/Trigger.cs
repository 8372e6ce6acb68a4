using System;

namespace Callavio.AI.Entities
{
	/// <summary>
	/// This fires once when Current equals Conditions. After that it disables itself by default.
	/// </summary>
	public class Trigger<T> : LogicalEntity
	{
		private T conditions;

		private bool triggered;

		private T current;

	    public Trigger(T conditions, string name, Microsoft.Xna.Framework.Game game) 
            : base(name, game)
		{
		    this.conditions = conditions;
		}

        /// <summary>
		/// Defines the behaviour of the trigger when the conditions are met. By default, 
        /// this will cause a named event to be fired, by signalling all its event handlers.
		/// </summary>
		public event EventHandler<TriggerEventArgs> Triggering;

		public T Conditions
		{
			get
            {
				return conditions;
			}
			set
            {
				conditions = value;
			}
		}

		public bool Triggered
		{
			get { return triggered; }
		}

		public T Current 
        {
			get
            {
				return current;
			}
			set
            {
				current = value;
			}
		}

		protected virtual bool CheckForConditions () 
		{
			// A null current equals only null conditions. Otherwise equality follows the Equals
			// override of T.
			if (Equals(current, conditions))
            {
				return true;
			}

			return false;
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime) 
		{
			if (CheckForConditions ()) 
            {
				// Trigger the event!
				if (Triggering != null) 
                {
					// Current is passed as the event data.
					Triggering(this, new TriggerEventArgs (current));
				}
				// Triggered is only ever set to true, never back to false.
				triggered = true;
				ModifyEnabledFromFired();
			}
			base.Update(gameTime);
		}
	    
		/// <summary>
		/// Override this to keep the trigger enabled after it fires.
		/// </summary>
		protected virtual void ModifyEnabledFromFired () 
		{
			Enabled = false;
		}
	}
	
	public class TriggerEventArgs : EventArgs
	{
		object data;
		public TriggerEventArgs(object data)
		{
		    this.data = data;
		}
		public object Data 
		{
			get {
				return data;
			}
			set {
				data = value;
			}
		}
	}
}
