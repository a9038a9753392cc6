fx_version 'cerulean'
game 'gta5'

client_script 'MyResource.net.dll'
