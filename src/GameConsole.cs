using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Shows up to MAX_LINES messages, each written after its own delay, one at a time in the order
/// they were queued.
/// </summary>
public class GameConsole : MonoBehaviour, IMultilingual
{
	public const int MAX_LINES = 5;

	
	
	public struct DelayedMessage
	{

		
		
		public ConsoleMessage message; 
		
		public float delay; 
		
		public DelayedMessage(ConsoleMessage message, float delay) 
		{ 
			this.message = message;
			this.delay = delay; 
		}
	}

	[SerializeField] private ConsoleType type;
	[SerializeField] private Text[] lines;
	[SerializeField] private bool bottomToTopOrientation;
    [SerializeField] private Color regularMessageColor;
    [SerializeField] private Color positiveMessageColor;
    [SerializeField] private Color negativeMessageColor;

	

	public ConsoleType Type { get { return type; } }
	public List<ConsoleMessage> Messages { get { return messages; } }
	

	private List<ConsoleMessage> messages = new List<ConsoleMessage>();

	
	private List<DelayedMessage> queue = new List<DelayedMessage>();

	private bool isExecutingQueue; 

	

	/// <summary>
	/// Метод принимает сообщени и время задержки перед показом, складыввая их в очередь 
	/// </summary>
	public void WriteMessage(ConsoleMessage message, float delay)
	{
		queue.Add(new DelayedMessage(message, delay));

		// Only the head of the queue is started here; later entries are picked up by the coroutine
		// as each one finishes.
		TryExecuteQueue();
	}

	public void TryExecuteQueue()
	{
		// A running coroutine will reach any newly added entry, so a second chain must not be
		// started.
		if (isExecutingQueue)
		{
			return;
		}

		isExecutingQueue = true;

		// Coroutines cannot run on an inactive object, so the head is written at once with no
		// delay; entries behind it stay queued until another call.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(DelayedWriteMessage(queue[0]));
		}
		else
		{
			WriteMessage(queue[0].message);
			queue.RemoveAt(0);
			isExecutingQueue = false;
		}
	}

	private IEnumerator DelayedWriteMessage(DelayedMessage delayedMessage)
	{
		yield return new WaitForSeconds(delayedMessage.delay);

		WriteMessage(delayedMessage.message);
		// The head is removed only after it is written, so queue[0] stays the entry being waited
		// on.
		queue.RemoveAt(0);

		if (queue.Count > 0)
		{
			StartCoroutine(DelayedWriteMessage(queue[0]));
		}
		else
		{
			isExecutingQueue = false;
		}
	}



	/// <summary>
	/// Метод добавляет сообщения в информационную таблицу (консоль)
	/// </summary>
	private void WriteMessage(ConsoleMessage message)
	{

		messages.Add(message);

		// Adding one at a time keeps the count at most MAX_LINES + 1, so one removal of the oldest
		// is enough.
		if (messages.Count > MAX_LINES)
		{
			messages.RemoveAt(0);
		}

		UpdateConsole();
	}



	/// <summary>
	/// Сбросить консоль
	/// </summary>
	public void Clear()
	{
		isExecutingQueue = false;
		queue.Clear();

		messages.Clear();

		// Stopping the coroutines together with clearing the queue keeps a pending wait from
		// writing into a cleared console.
		StopAllCoroutines();

		for (int i = 0; i < lines.Length; ++i)
		{
			lines[i].text = "";
		}
	}



	public void UpdateLanguage()
	{
		UpdateConsole();
	}

	public void LoadData(List<ConsoleMessage> loadedMessages)
	{
		Clear();

		// The loaded list is used as it is, not copied, and is not trimmed to MAX_LINES.
		messages = loadedMessages;

		UpdateConsole();
	}



	private void UpdateConsole()
	{
		// Bottom-to-top fills from the last slot up: with 3 messages, i = 2 goes to slot 4 and i =
		// 0 goes to slot 2. MAX_LINES assumes lines has that many entries.
		for (int i = messages.Count - 1; i >= 0; --i)
		{	
			// Получаем информацию (текст) о сообщениях для включения в таблицу консоли. 
			
			if (messages[i].args != null)
			{
				lines[bottomToTopOrientation ? MAX_LINES - (messages.Count - i) : i].text = string.Format(LocalizationManager.GetTranslation(messages[i].message), messages[i].args);
			}
			else
			{
				lines[bottomToTopOrientation ? MAX_LINES - (messages.Count - i) : i].text = LocalizationManager.GetTranslation(messages[i].message);
			}

			// В зависимости от типа сообщения задаем информацию ( цвет букв, фона и т.д. ). 
			switch (messages[i].type)
			{
				// Обычное сообщени. 
				case ConsoleMessageType.Regular:
					lines[bottomToTopOrientation ? MAX_LINES - (messages.Count - i) : i].color = regularMessageColor;
					break;

				// Поезитивное сообщени (зеленое).
				case ConsoleMessageType.Positive:
					lines[bottomToTopOrientation ? MAX_LINES - (messages.Count - i) : i].color = positiveMessageColor;
					break;

				// Негативное сообщени (красное).
				case ConsoleMessageType.Negative:
					lines[bottomToTopOrientation ? MAX_LINES - (messages.Count - i) : i].color = negativeMessageColor;
					break;
			}
		}
	}
}
