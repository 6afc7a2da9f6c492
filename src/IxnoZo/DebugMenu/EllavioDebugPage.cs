/*
 * A debug page that builds itself from template children. Config finds a button, text and input
 * field template, plus the grid and scroll view, among its children. It then lets the virtual
 * hooks fill the config lists, clones one template per config into the grid and finally hides the
 * templates. Subclasses add content by overriding the three Add*ToList hooks, or by calling
 * CreateButton or CreateInputFields directly once the grid is known.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DradaVia;

namespace IxnoZo.DebugMenu
{
	public class EllavioDebugPage : MonoBehaviour
	{
		#region Variables
		/// <summary>
		/// Template only; Config replaces this serialized value with the first EllavioDebugButton
		/// found below the page.
		/// </summary>
		[SerializeField]
		protected EllavioDebugButton m_debugButton = null;

		[SerializeField]
		protected EllavioDebugText m_textObject = null;

		[SerializeField]
		protected EllavioDebugInputField m_inputField = null;

		[SerializeField]
		protected ScrollRect m_scrollView = null;

		[SerializeField]
		protected GridLayoutGroup m_grid = null;


		/// <summary>
		/// Filled by the hooks; each entry becomes one cloned button when Config reaches
		/// AddButtonsToScreen.
		/// </summary>
		protected List<EllavioDebugMenu.DebugButtonConfig> m_debugButtons = new List<EllavioDebugMenu.DebugButtonConfig>();

		protected List<EllavioDebugMenu.DebugTextConfig> m_debugText = new List<EllavioDebugMenu.DebugTextConfig>();

		protected List<EllavioDebugMenu.DebugInputFieldConfig> m_inputFields = new List<EllavioDebugMenu.DebugInputFieldConfig>();

		// The title name in the object
		private const string TITLE_NAME = "TitleTextObject";
		private const string FPSObject  = "FPSTitle";
		#endregion

		#region Setup functions
		/// <summary>
		/// Set the page up correctly
		/// </summary>
		/// <param name="title"> The page title </param>
		public virtual void Config( string title )
		{
			//Sets the title name
			SetTitle( title );

			//Gets all the references
			GetButtonPrefab();
			// These lookups must run before the hooks and the Add*ToScreen steps, since every
			// creator clones a template into m_grid. GetComponentInChildren skips inactive objects
			// by default, so the templates must still be active when Config runs.
			GetTextPrefab();
			GetScrollView();
			GetGrid();
			GetInputField();

			//Gets all the buttons to add to the menu
			AddFunctionButtonsToList();
			// The hooks run after the grid is found, so an override may call CreateButton at once;
			// such buttons enter the grid ahead of the queued ones.
			AddInputFieldsToList();
			AddTextStringsToList();

			//Adds the buttons to the screen
			AddButtonsToScreen();

			//Adds the input fields to the screen
			AddInputFieldsToScreen();

			//Adds the text to the screen
			AddTextToScreen();

			//Sets the name to the title
			gameObject.name = title;

			//Cleans up the prefab and any other objects.
			CleanUp();
		}

		// Cleans up the UI in the debug menu
		protected virtual void CleanUp()
		{
			// Runs after the clones exist. Hiding the templates leaves only the clones visible,
			// and the button and text lists are emptied.
			m_debugButton.gameObject.SetActive( false );
			m_textObject.gameObject.SetActive( false );
			m_inputField.gameObject.SetActive( false );
			m_debugText.Clear();
			m_debugButtons.Clear();
		}
		#endregion

		#region Button functions
		// Called to add functions to the page
		protected virtual void AddFunctionButtonsToList() { }
		#endregion

		#region Text functions
		// Called to add text to the page
		protected virtual void AddTextStringsToList()
		{
			m_debugText.Add( new EllavioDebugMenu.DebugTextConfig( "Version:1.1.0.1364" , Color.black , 14 ,
			                                                      TextAnchor.MiddleCenter ) );
			// The player ID is read once, when the page is configured, so the line is not
			// refreshed afterwards.
			m_debugText.Add( new EllavioDebugMenu.DebugTextConfig( "PlayerID: " + Umbrella.Instance.Server.GetPlayerID() , Color.black , 14 ,
			                                                      TextAnchor.MiddleCenter ) );

			m_debugText.Add( new EllavioDebugMenu.DebugTextConfig( "Editor Version: " + DradaVia.Utils.Application.GetApplicationVersion() , Color.black , 14, TextAnchor.MiddleCenter ) );
		}
		#endregion

		#region InputField functions
		// Called to add input fields to the page
		protected virtual void AddInputFieldsToList() { }
		#endregion

		#region Main object creation functions
		// Adds all of the input field objects to the screen
		private void AddInputFieldsToScreen()
		{
			foreach ( EllavioDebugMenu.DebugInputFieldConfig config in m_inputFields )
			{
				CreateInputFields( config );
			}
		}

		// Creates a input field
		protected EllavioDebugInputField CreateInputFields( EllavioDebugMenu.DebugInputFieldConfig config )
		{
			// Instantiate with a parent appends the clone as the grid's last child, so items
			// appear in creation order: buttons, then input fields, then text.
			EllavioDebugInputField inputField = Instantiate( m_inputField , m_grid.transform );
			inputField.Config( config );

			return inputField;
		}

		// Adds all of the text objects to the screen
		private void AddTextToScreen()
		{
			foreach ( EllavioDebugMenu.DebugTextConfig text in m_debugText )
			{
				CreateTextStrings( text );
			}
		}

		// Creates a text string
		private EllavioDebugText CreateTextStrings( EllavioDebugMenu.DebugTextConfig config )
		{
			EllavioDebugText text = Instantiate( m_textObject , m_grid.transform );
			text.Config( config );

			return text;
		}

		// Adds all of the buttons to the screen
		private void AddButtonsToScreen()
		{
			foreach ( EllavioDebugMenu.DebugButtonConfig button in m_debugButtons )
			{
				CreateButton( button );
			}
		}

		// Takes a button config and makes a button out of it.
		protected EllavioDebugButton CreateButton( EllavioDebugMenu.DebugButtonConfig config )
		{
			// Returned so callers that create buttons directly can keep them, for example to
			// change the label later.
			EllavioDebugButton debugButton = Instantiate( m_debugButton , m_grid.transform );
			debugButton.Config( config );

			return debugButton;
		}

		// Sets the title on the menu
		protected void SetTitle( string title )
		{
			// Only direct children are checked; every one named TITLE_NAME that has a Text
			// component gets the title, and the rest are ignored.
			foreach ( Transform t in transform )
			{
				if ( t.name == TITLE_NAME )
				{
					Text menuTitleText = t.gameObject.GetComponent<Text>();

					if ( menuTitleText )
					{
						menuTitleText.text = title;
					}
				}
			}
		}
		#endregion

		#region Object retrival functions
		// Gets the grid
		protected void GetGrid()
		{
			// GetComponentInChildren also checks this GameObject and returns the first match, so
			// only one grid is used.
			m_grid = gameObject.transform.GetComponentInChildren<GridLayoutGroup>();
		}

		// Gets the button
		protected void GetButtonPrefab()
		{
			m_debugButton = gameObject.transform.GetComponentInChildren<EllavioDebugButton>();
		}

		// Gets the input field
		protected void GetInputField()
		{
			m_inputField = gameObject.transform.GetComponentInChildren<EllavioDebugInputField>();
		}

		// Gets the scroll view
		protected void GetScrollView()
		{
			m_scrollView = gameObject.transform.GetComponentInChildren<ScrollRect>();
		}

		// Gets the text
		protected void GetTextPrefab()
		{
			m_textObject = gameObject.transform.GetComponentInChildren<EllavioDebugText>();
		}
		#endregion
	}
}
