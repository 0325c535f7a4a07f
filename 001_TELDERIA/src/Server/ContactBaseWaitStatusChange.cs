namespace TELDERIA.Server
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Внутренний класс для выполнения Action с контактом при смене его статуса с оффлайна
    /// </summary>
    class ContactBaseWaitStatusChange
    {
        /// <summary>
        /// Действие, после смены статуса
        /// </summary>
        public Action<ProfileBase> Action;

        /// <summary>
        /// Профиль с контактом
        /// </summary>
        public ProfileBase Profile;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="profile">Профиль с контактом</param>
        public ContactBaseWaitStatusChange(ProfileBase profile)
        {
            Profile = profile;
        }

        /// <summary>
        /// Выполняет действие сразу, если профиль в сети, иначе после смены статуса на онлайн
        /// </summary>
        /// <param name="action">Действие, после смены статуса</param>
        public void StatusChanged(Action<ProfileBase> action)
        {
            // The action is stored before the state check so that a later State change can still
            // run it if the profile is not online yet.
            Action = action;

            if (Profile.State != ClientState.Online)
            {
                // The handler stays subscribed until the profile goes online; calling this again
                // while waiting adds a second subscription, and the new action replaces the stored
                // one.
                Profile.PropertyChanged += ProfilePropertyChanged;
                return;
            }

            action(Profile);
        }

        /// <summary>
        /// Проверяет, что статус контакта изменился
        /// </summary>
        /// <param name="sender">Конакт</param>
        /// <param name="e">Параметры события</param>
        void ProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "State")
            {
                return;
            }

            if (Profile.State != ClientState.Online)
            {
                return;
            }

            if (Action == null)
            {
                return;
            }
            if (Profile == null)
            {
                return;
            }

            // Unsubscribing before running the action and clearing it afterwards makes the action
            // run at most once per subscription.
            Profile.PropertyChanged -= ProfilePropertyChanged;
            Action(Profile);
            Action = null;
        }
    }
}
