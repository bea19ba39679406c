/*
 * Holds every user-facing message, label, question and button caption of the app as public string
 * constants in a single static class, grouped by feature with #region blocks: appointment booking,
 * chat, roadside assistance, vehicles, profile, dealers, registration, onboarding, common dialog
 * buttons and photo sharing. Nothing is computed here; callers read a field by name and show its
 * text. Because each member is const, its value is copied into every compiled caller, so edited
 * text only appears after the code using it is rebuilt. Several fields carry identical text under
 * different names, so each copy must be edited on its own.
 */
namespace ZalreRen.Resources
{
    /// <summary>
    /// Static, so it cannot be instantiated or hold instance state; because every member is a const
    /// string, the values can also serve in attribute arguments and as switch case labels.
    /// </summary>
    public static class Literals
    {
        /// <summary>
        /// Sits outside any region; the #region blocks only fold the editor view and change nothing
        /// about how the constants compile or are looked up.
        /// </summary>
        public const string ErrorLoadingDeviceData = "Error al cargar los datos de Dispositivo.";
        #region Cita Previa
        /// <summary>
        /// Others and OthersA hold the masculine and feminine plural forms of "others", so a caller
        /// must pick the one that agrees in gender with the noun it labels.
        /// </summary>
        public const string Others = "Otros";
        public const string OthersA = "Otras";
        /// <summary>
        /// Same text as Appointment in the Home region; the two are independent constants, so
        /// changing one leaves the other unchanged.
        /// </summary>
        public const string CitaPrevia = "Cita Previa";
        public const string NoHoursAvailableForSelectedDate = "No se han encontrado horas disponibles para la fecha indicada.";
        public const string GenericErrorCitaPrevia = "No ha sido posible tramitar la Cita Previa, vuelve a intentarlo.";
        /// <summary>
        /// The ShouldSelect messages from here to ShouldSelectDayMoment each name one required
        /// choice on the appointment form: date, reason, vehicle, assessor, insurance, hour and
        /// time of day. They carry only the text and check nothing themselves, so whatever
        /// validates the form decides when each one appears.
        /// </summary>
        public const string ShouldSelectDateError = "Debes seleccionar una fecha.";
        public const string ShouldSelectAppointmentReasonError = "Debes indicar el motivo de la cita.";
       
        public const string ShouldSelectVehicleError = "Debes seleccionar un vehículo.";     
        public const string ShouldSelectAssessorError = "Debes seleccionar un asesor.";
        public const string ShouldSelectInsuranceError = "Debes seleccionar el tipo de seguro";
        public const string ShouldSelectHourError = "Debes seleccionar una hora.";
        public const string ShouldSelectDayMoment = "Debes seleccionar un momento del día."; 
        #endregion
        /// <summary>
        /// CancelNative and CancelAction both hold the English word, while Cancel in the common
        /// section holds the Spanish one; the three are separate constants, so choosing among them
        /// decides which word the user sees.
        /// </summary>
        public const string CancelNative = "Cancel";
        public const string DealerUpdated = "Servicio Oficial Valvivia actualizado";
        /// <summary>
        /// A confirmation question asked about canceling the appointment; AppointmentCanceledTitle
        /// and AppointmentCanceledBody below form a title and body pair that reports the
        /// cancellation.
        /// </summary>
        public const string ConfirmCancelation = "¿Estás seguro que quieres cancelar la Cita Previa con tu Servicio Oficial Valvivia?";
        public const string AppointmentCanceledTitle = "Cita Previa cancelada";
        public const string AppointmentCanceledBody = "Has cancelado la Cita Previa.";
        #region Common
        public const string AppointmentRequestProcessed = "Solicitud de cita tramitada.";
        /// <summary>
        /// Asks whether to add a calendar reminder; the next constant gives the failure reason when
        /// calendar access is not enabled, while ReminderErrorGeneric reports a failure without
        /// naming a cause, and the two Reminder Created constants form the success title and body.
        /// </summary>
        public const string AddAppointmentToCalendar = "¿Deseas añadir un recordatorio de tu cita previa en tu calendario?";
        public const string AddAppointmentToCalendarError = "No se ha podido crear el recordatorio ya que no tienes el acceso al Calendario habilitado.";
        public const string ReminderCreatedTitle = "Recordatorio creado";
        public const string ReminderCreatedBody = "Cita previa añadida al calendario";
        public const string ReminderErrorGeneric = "No se ha podido crear el recordatorio.";
        public const string AppointmentGeneralError = "Ha habido un error en la tramitación de la Cita Previa.";
        public const string Date = "Fecha";
        public const string Hour = "Hora";
        public const string DayMoment = "Momento del día";
        public const string YourAppointment = "Tu cita";
        public const string MobilityServices = "Servicios Mobility";
        public const string PrestigeServices = "Servicios Prestige";
        public const string Services = "Servicios";
        public const string Mobility = "Mobility";
        public const string Prestige = "Prestige";
        public const string Reason = "Motivo de la cita";
        /// <summary>
        /// The embedded \n forces a line break at that point, so the hint renders on at least two
        /// lines; the other constants that embed \n follow the same rule.
        /// </summary>
        public const string ReasonHint = "¿No estás seguro de qué\nservicio necesitas?";
        public const string Summary = "Resumen";
        public const string ConfirmAppointment = "Confirmar Cita Previa";
        public const string ErrorOnCancelationDmsAppointment = "Ha habido un error al cancelar la cita, contacte con el taller.";
        public const string ValviviaCitaPrevia = "Valvivia - Cita Previa";
        /// <summary>
        /// States the rule that at least one registered vehicle must exist before an appointment
        /// can be made; the constant holds only the message.
        /// </summary>
        public const string ShouldExistsAtLeastOneVehicle = "Para poder realizar la cita has de tener registrado al menos un vehículo.";
        public const string AppointmentInProgress = "Ya tienes una cita tramitada.";
        #endregion
        #region Chat
        public const string DoYouWantToAskSomethingToWorkShop = "¿Deseas ponerte en contacto con tu Servicio Oficial mediante Chat?";
        public const string DoYouWannaChatWithCurrentDealer = "Iniciar chat con el Servicio Oficial";
        #endregion
        #region Assitance
        public const string Assistance = "Asistencia";
        /// <summary>
        /// Ends with a colon and a space so a state name can be appended directly, e.g. InState
        /// plus a state text S gives "En estado: S" with no extra separator needed.
        /// </summary>
        public const string InState = "En estado: ";
        public const string AssistanceStarting = "Vamos a iniciar el seguimiento del servicio de asistencia:";
        public const string AssistanceCanceledTitle = "Asistencia cancelada";
        public const string CancelAction = "Cancel";
        public const string AssistanceReason = "Motivo de la asistencia";
        public const string AssistanceCanceledBody = "La solicitud de asistencia ha sido cancelada.";
        public const string AssistanceNotStartedTitle = "Asistencia no iniciada";
        /// <summary>
        /// Starts with a period and a space, so it reads correctly only when appended to a
        /// preceding sentence that has no final period of its own; NotAbleToStartAssistance carries
        /// similar wording as one standalone string.
        /// </summary>
        public const string CanStartTheCall = ". Puedes iniciarla con una llamada.";
        public const string NotAbleToStartAssistance = "No ha sido posible iniciar la asistencia. Puedes iniciarla con una llamada";
        public const string CancelAssistanceFollow = "¿Deseas finalizar el seguimiento de la asistencia?";
        public const string AssistanceFollowFinished = "Servicio de seguimiento de asistencia finalizado";
        public const string GetAssistance = "Recibir asistencia";
        public const string NeedHelp = "¿Necesitas ayuda?";
        public const string RequestHelpNow = "Solicita ahora asistencia en carretera.";
        public const string Call = "Llamar";
        public const string StartAssistance = "Iniciar asistencia en carretera";
        /// <summary>
        /// Ends with a space, leaving room for text appended after it; shown alone, the trailing
        /// space stays part of the value.
        /// </summary>
        public const string CouldNotStartAssistance = "No ha sido posible la localización de la asistencia ";
        public const string InsuranceType = "¿Tipo de seguro?";
        public const string InsuranceTypeHelp = "Indica que tipo de seguro tienes";
        /// <summary>
        /// The two insurance options answer the InsuranceType question above, with
        /// InsuranceTypeHelp as its explanatory line.
        /// </summary>
        public const string AllRiskInsurance = "Seguro a todo riesgo";
        public const string ThirdPartyInsurance = "Seguro a terceros";
        /// <summary>
        /// Responsable and ResponsableHelp, like DealerSelection and DealerSelectionHelp, pair a
        /// short question with a longer help sentence explaining what to answer.
        /// </summary>
        public const string Responsable = "¿Es usted el responsable?";
        public const string ResponsableHelp = "Indica si ha sido usted el responsable del accidente";
        public const string DealerSelection = "Selecciona un Servicio Oficial Valvivia";
        public const string DealerSelectionHelp = "Indica a que servicio oficial valvivia quieres llevar tu vehículo";
        #endregion
        public const string ContentNotAvailableTitle = "Contenido no disponible";
        public const string CamFileNotAvailable = "No fue posible abrir el vídeo de Valvivia CAM";

        /// <summary>
        /// Ends with ": " so the name of the item of interest can be appended; MoreInfoInterested
        /// further down holds identical text.
        /// </summary>
        public const string MoreInfoAbout = "Me interesaría tener más información de: ";
        /// <summary>
        /// Same text as DoYouWantToCallDealer in the dealers area; both must be edited if the
        /// wording changes.
        /// </summary>
        public const string CallToOfficialValvivia = "¿Deseas llamar a este Servicio Oficial Valvivia?";
        public const string CardService = "Carta de servicios";
        public const string RequestInfo = "Solicitar información";
        public const string ShouldFillAllFields = "Debes rellenar todos los campos.";

        /// <summary>
        /// Carries a trailing space after the title text, unlike ChangePasswordScreen, which holds
        /// a different, shorter caption.
        /// </summary>
        public const string ChangePassword = "Cambio de contraseña ";
        public const string ChangePasswordEmailSent = "Te hemos enviado un e-mail con las instrucciones para recuperar tu contraseña.";
        public const string ChangePasswordScreen = "Cambiar contraseña";
        public const string Change = "Cambiar";
        public const string SessionOnlyAvailableWithOfficialValvivia = "Sólo puedes chatear con tu Servicio Oficial Valvivia favorito.";
        public const string ChatOffline = "Estamos intentando reconectar al servidor de chat. Por favor espere.";
        
        /// <summary>
        /// RedirectTitle, RedirectMessage and RedirectButton make up one prompt: a title, a message
        /// telling the user this app is being replaced by another, and the install button caption.
        /// </summary>
        public const string RedirectTitle = "¡Te esperamos en la app myValvivia&Me!";
        public const string RedirectMessage = "A partir de ahora la App ZalreRen Service dejará de estar activa para dar paso a la nueva app exclusiva para clientes Valvivia myValvivia&Me. Descárgatela y empieza a disfrutar de muchos más beneficios y ventajas para llevar tu experiencia Valvivia más lejos que nunca.";
        public const string RedirectButton = "Instalar";
               
        #region Vehiculos
        public const string MyValvivia = "Mi Valvivia";
        public const string FavVehicleChanged = "Se ha cambiado el vehículo favorito.";
        public const string ModifiedVehicle = "Vehículo modificado correctamente";
        public const string VehicleDeleted = "Se ha eliminado el vehículo.";
        public const string EditMyValvivia = "Editar mi Valvivia";
        public const string MarkAsFav = "Marcar favorito";
        public const string AddVehicle = "Añadir vehículo";
        public const string Vehicle = "Vehículo";
        #endregion

        /// <summary>
        /// The limits quoted in these validation messages, 2 letters for names and surnames and 9
        /// digits for phones, exist only as prose; nothing here enforces them, so a change to the
        /// real check has to be mirrored in the text by hand.
        /// </summary>
        public const string NameValidationTwoChars = "El nombre debe tener mínimo 2 letras.";
        public const string SurNameValidationTwoChars = "El apellido debe tener mínimo 2 letras.";
        public const string PhoneValidation = "El móvil es obligatorio y debe tener mínimo 9 dígitos.";
        public const string PhoneLengthValidation = "El teléfono debe tener mínimo 9 dígitos.";
        public const string PhoneMinTwoLetters = "El teléfono debe tener mínimo 2 letras.";
        public const string DocumentFormatNotValid = "El formato del documento no es correcto.";
        public const string SelectOneOptionValidation = "Debes elegir al menos una opción.";

        public const string CannotUpdateProfile = "No se ha podido actualizar el perfil.";
        public const string ProfileUpdatedTitle = "Perfil actualizado";
        public const string ProfileUpdatedBody = "Perfil actualizado correctamente.";
        public const string SomeDataInvalid = "Algunos datos no son correctos";
        #region Perfil usuario
        public const string ExitSession = "Cerrar sesión";
        public const string ExitSessionConfirmationQuestion = "¿Estás seguro que deseas cerrar sesión?";
        public const string WhatDoYouWantToDo = "¿Qué deseas hacer?";
        public const string DiscardChanges = "Descartar los cambios";
        public const string SaveChanges = "Guardar los cambios";
        public const string Notifications = "Notificaciones";
        public const string Family = "Familia";
        public const string LegalAdvice = "Aviso legal";
        public const string CustomizeProfile = "Personalizar perfil";
        public const string InvalidEmail = "El email introducido no es válido";
        public const string EmailBeingUsed = "El email introducido no está disponible.";
        #endregion
        public const string Chat = "Chat";
        public const string ChatNotAvailable = "Tu Servicio Oficial Valvivia no dispone de canal de Chat.";
        #region Home
        public const string Appointment = "Cita Previa";
        public const string GotoAppointment = "Ver tu Cita Previa";
        /// <summary>
        /// NoSlotsAppointmentError covers the case where the dealer has no free slots for booking
        /// through the app, GenericAppointmentError the case with no stated cause; both end by
        /// pointing the user to contact the dealer directly.
        /// </summary>
        public const string NoSlotsAppointmentError = "Tu Servicio Oficial Valvivia no dispone de Slots disponibles para solicitar una Cita Previa a través de la Aplicación, inténtalo de nuevo más tarde o contacta directamente con tu concesionario.";
        public const string GenericAppointmentError = "En estos momentos no es posible solicitar una Cita Previa a través de la Aplicación, inténtalo de nuevo más tarde o contacta directamente con tu Servicio Oficial Valvivia.";
        #endregion
        #region DEALERS
        public const string ValviviaOfficialService = "Servicio Oficial Valvivia";
        public const string InteractOnlyWithFavService = "Sólo puedes interactuar con tu Servicio Oficial Valvivia. ¿Quieres marcarlo como favorito?";
        /// <summary>
        /// Identical to DealerFavChanged below; a wording change must be applied to both.
        /// </summary>
        public const string FavDealerUpdated = "Se ha actualizado tu Servicio Oficial Valvivia favorito.";
        public const string Route = "Ruta";
        #endregion
        public const string Promos = "Promociones";
        public const string News = "Noticias";
        public const string Events = "Eventos";
        public const string LookUpOfficialValvivia = "Servicios Oficiales Valvivia";
        public const string UpdateDealer = "Actualizar Servicio Oficial Valvivia";
        public const string DoYouWantUpdateDealer = "¿Quieres cambiar tu Servicio Oficial Valvivia favorito?";
        public const string DealerNotFound = "Su concesionario ya no existe, por favor selecciona otro.";
        public const string DealerManagerUnavailable = "Lo sentimos. En estos momentos no existe ningún asesor que te pueda atender";
        
        public const string DealerFavChanged = "Se ha actualizado tu Servicio Oficial Valvivia favorito.";
        public const string Dealer = "Concesionario";
        public const string MoreInfoInterested = "Me interesaría tener más información de: ";
        public const string DoYouWantToCallDealer = "¿Deseas llamar a este Servicio Oficial Valvivia?";
        public const string LocateYourValvivia = "Localiza tu Valvivia";
        /// <summary>
        /// Ends in a question about opening the preferences, so it pairs with answer captions such
        /// as Yes and No from the common section.
        /// </summary>
        public const string GeoMustBeActive = "Es necesario tener activada la Geolocalización para acceder a esta funcionalidad. ¿Quieres acceder a las preferencias?";
        public const string ReceiveAssistance = "Recibir Asistencia";
        #region Promociones
        public const string ViewPromo = "Ver promoción";
        public const string PromosNotAvailable = "Tu Servicio Oficial Valvivia no dispone de promociones en este momento.";
        #endregion
        public const string NoInternetConnection = "No hay conexión a Internet";
        public const string RENRIFENHeadQuarterAddress = "Calle Ejemplo, 1, 00000 Ciudad Ejemplo";

        #region Registro

        /// <summary>
        /// RegisterDone and ConfirmationEmailSoon form the success title and body after
        /// registration; the body tells the user to activate the account from the email before
        /// logging in.
        /// </summary>
        public const string RegisterDone = "Registro completado";
        public const string ConfirmationEmailSoon = "En breve recibirás un email de confirmación de alta. Activa tu cuenta y procede a iniciar sesión.";
        public const string RGPDUpdated = "RGPD actualizado";
        public const string DataProtectionAccepted = "Cláusulas de protección de datos aceptadas.";
        public const string TosMustBeAccepted = "Es necesario aceptar los Términos y condiciones de uso para poder registarse.";
        #endregion
        #region Cambio email
        public const string ChangeRequestTitle = "Cambio de email";
        public const string EmailChangeConfirmationEmailSoon = "En breve recibirás un email para confirmar el cambio de email. Activa tu cuenta y procede a iniciar sesión.";
        public const string EmailChangeRequestAlertConfirmationMessage = "¿Deseas realizar el cambio de email de tu cuenta?";
        #endregion
        /// <summary>
        /// Same text as AllDataValidation and AllFieldMustBeSet below, while ShouldFillAllFields
        /// earlier uses different wording for the same request; each is a separate constant.
        /// </summary>
        public const string FillAllFields = "Se deben rellenar todos los campos.";
        public const string ErrorLogIn = "No ha sido posible iniciar sesión.";
        public const string OfficialServices = "Servicios Oficiales Valvivia";
        public const string Login = "Inicio de sesión";
        public const string SelectYourModel = "Selecciona tu modelo";
        /// <summary>
        /// Holds exactly the same text as ShouldSelectVehicleError, which asks for a vehicle rather
        /// than a model despite this field's name.
        /// </summary>
        public const string ShouldSelectModel = "Debes seleccionar un vehículo.";
        public const string DiscardVehicleDataQuestion = "¿Descartas la información introducida del nuevo vehículo?";

        public const string AllDataValidation = "Se deben rellenar todos los campos.";
        /// <summary>
        /// The lengths in the VIN and plate messages, 17 and 7, live only in this text; the plate
        /// rule on spaces and disallowed characters is likewise just described here.
        /// </summary>
        public const string VinValidation = "El bastidor es incorrecto, debe tener 17 dígitos.";
        public const string PlateValidation = "La matrícula no debe contener espacios o caracteres no permitidos";
        public const string PlateValidationLength = "La matrícula es incorrecta, debe tener 7 dígitos.";

        public const string VehicleAdded = "Vehículo añadido correctamente";
        public const string NoNotifications = "No tienes notificaciones.";
        public const string AllFieldMustBeSet = "Se deben rellenar todos los campos.";
        /// <summary>
        /// Lists the minimum fields required, namely name, model and plate, in contrast to the
        /// all-fields messages above.
        /// </summary>
        public const string RequiredFieldsMustBeSet = "Se deben rellenar como mínimo nombre, modelo y matrícula.";
        public const string ValidNameMustBeProvided = "Debes introducir un Nombre y Apellido que tengan como mínimo 2 caracteres.";
        public const string ValidDriverMustBeProvided = "Debes introducir un nombre de Conductor que tenga como mínimo 2 caracteres.";
        public const string ValidPhoneMustBeProvided = "Debes introducir un número de teléfono válido de 9 cifras.";
        public const string DealerMustBeSelected = "Debes seleccionar un Servicio Oficial Valvivia.";
        public const string PasswordMustBeEquals = "Las contraseñas no coinciden.";
        /// <summary>
        /// States the allowed password range of 6 to 12 characters, e.g. a 5-character entry falls
        /// outside it; the check itself is not done here.
        /// </summary>
        public const string PasswordValidation = "La contraseña debe tener entre 6 y 12 caracteres.";
        public const string NotCompletedRegistration = "Registro no completado";
        public const string RegisterCouldNotBeCompleted = "No ha sido posible hacer el registro.";
        public const string RegisterAction = "Regístrate";
        public const string Register = "Registrar";
        public const string ResendConfirmationQuestion = "¿Deseas recibir de nuevo el email de activación de cuenta?";
        public const string CheckMailboxResendConfirmation = "El envío del email de activación de cuenta se ha realizado correctamente, por favor, revisa tu buzón de correo.";
        public const string AreYouSureDeleteVehicle = "¿Estas seguro que quieres eliminar este vehículo?";
        public const string DiscardInfoQuestion = "¿Descartas la información introducida?";
        /// <summary>
        /// The \n breaks split this caption into two lines and EnjoyApp into four, so the layout of
        /// these texts is fixed by the strings themselves.
        /// </summary>
        public const string SelectYourFavDealer = "Elige tu Servicio\nOficial Valvivia favorito";
        public const string EnjoyApp = "Disfruta del servicio\nexclusivo de tu\nconcesionario Valvivia.\nAhora, desde la App.";
        public const string TellUsAboutYourValvivia = "Cuéntanos sobre tu Valvivia";
        public const string Driver = "Conductor";
        public const string Model = "Modelo";
        public const string VinNumber = "Número de bastidor";
        public const string Vin = "Bastidor";
        public const string Plate = "Matrícula";
        public const string VinInstructions = "Puedes encontrar el bastidor de tu Valvivia en la documentación técnica del vehículo o bien en la parte superior de la ficha técnica.\nTambién lo puedes encontrar en el lado del conductor de tu vehículo.";
        public const string ValviviaCam = "Valvivia CAM";
        public const string NoCamVideoAvailable = "En estos momentos no hay ningún vídeo de Valvivia CAM disponible.";

        #region Onboarding
        /// <summary>
        /// The onboarding region holds three title and body pairs, one each for requesting an
        /// appointment, locating the vehicle and chat support.
        /// </summary>
        public const string NewAppointmentTitle = "Solicita cita";
        public const string NewAppointmentBody = "Pide cita en tu Servicio Oficial favorito cuando quieras.";
        /// <summary>
        /// Same text as LocateYourValvivia in the dealers area; the two are not linked.
        /// </summary>
        public const string LocateYourValviviaTitle = "Localiza tu Valvivia";
        public const string LocateYourValviviaBody = "Guarda tu posición y encuentra tu Valvivia fácilmente.";
        public const string PersonalAttentionTitle = "Recibe atención personalizada";
        public const string PersonalAttentionBody = "Con el nuevo chat atendemos todas tus consultas.";
        #endregion
        public const string About = "Acerca de";
        public const string WelcomeSlides = "Ver la presentación";
        public const string Assessor = "Asesor";
        public const string CraneLocation = "Localización de tu grúa";
        public const string SaveLocation = "Guardar localización";
        public const string ConfirmFinishLocation = "¿Estas seguro que deseas finalizar la visualización de tu última ubicación guardada?";
        public const string ChannelPref = "Canal preferente";
        public const string WeDoNotDisturbYou = "No molestamos. Solo contactamos contigo cuando es importante.\n¿Por qué canal prefieres que hablemos?";
        /// <summary>
        /// The \n separates a lead-in remark from the actual question, as in ConversationDrink,
        /// WeDoNotDisturbYou and IfYouArriveSoon.
        /// </summary>
        public const string HowManyMembersQuestion = "Recuerda que las mascotas no cuentan.\n¿Cuántas personas vivís en casa?";
        /// <summary>
        /// Adults, Kids and Babies label the counts that answer HowManyMembersQuestion.
        /// </summary>
        public const string Adults = "Adultos";
        public const string Kids = "Niños";
        public const string Babies = "Bebés";
        public const string ConversationDrink = "Elige como acompañarías nuestra conversación.\n¿Qué tomarías?";
        public const string PrefAndLikes = "Gustos y preferencias";
        public const string IfYouArriveSoon = "Si llegaras temprano ¿con qué te entretendrías?\nRevive cada encuentro con nosotros como si fuera el primero";
        #region Contact fields
        public const string Name = "Nombre";
        public const string Surnames = "Apellidos";
        public const string Phone = "Teléfono";
        public const string MobPhone = "Móvil";
        /// <summary>
        /// The field is named Id but holds the name of the national identity document used as a
        /// contact field label.
        /// </summary>
        public const string Id = "DNI";
        public const string BirthDate = "Fecha de nacimiento";
        public const string Address = "Domicilio";
        public const string WaitTime = "Tiempo de espera";
        public const string FavDrink = "Bebida Favorita";
        #endregion
        public const string EditProfile = "Editar perfil";
        public const string Email = "Email";

        //Common
        public const string Attention = "Atención";
        /// <summary>
        /// Generic button captions and short words reused across dialogs; Ok keeps the same
        /// spelling in both languages, unlike Accept and Cancel.
        /// </summary>
        public const string Ok = "Ok";
        public const string Accept = "Aceptar";
        public const string Cancel = "Cancelar";
        public const string Yes = "Sí";
        public const string No = "No";
        public const string CancelAppointment = "Cancelar Cita Previa";
        public const string Back = "Volver";
        public const string End = "Finalizar";
        public const string Next = "Siguiente";
        public const string Save = "Guardar";
        public const string Help = "Ayuda";
        public const string Image = "Imagen";
        public const string Reject = "Rechazar";
        public const string Enter = "Entrar";
        public const string Select = "Seleccionar";
        public const string Error = "Error";
        /// <summary>
        /// Error serves as a short title and Unexpected as a general body for failures not covered
        /// by a more specific message.
        /// </summary>
        public const string Unexpected = "Error inesperado en la aplicación.";

        public const string ErrorGettingLocation = "Error inesperado obteniendo la localización del dispositivo.";
        #region Bumper Service
        /// <summary>
        /// The photo-sharing texts run as a question, a send caption, then a source prompt answered
        /// by either Camera or PhoneGallery.
        /// </summary>
        public const string ShareImageCar = "¿Quieres compartir los daños de tu carrocería con tu Servicio Oficial Valvivia?";
        public const string SendPhotos = "Enviar fotos";
        public const string PhotoOriginQuestion = "Cargar foto desde:";
        public const string Camera = "Cámara";
        public const string PhoneGallery = "Galería";
        #endregion
    }
}
